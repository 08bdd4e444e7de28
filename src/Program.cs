/*
 * Reads a SQL Server connection string from an XML parameters file, prints it with the password
 * masked, and runs an upgrade batch file with the server, database, user and password as
 * arguments. The script's standard output is printed between separator lines, and its exit code is
 * mapped to a message and becomes this process's exit code. Any exception, including missing
 * arguments, prints the usage line and exits with 6.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Data.SqlClient;

namespace UpgradeDbWrapper
{
	class Program
	{
		static void Main(string[] args)
		{
			try
			{
				// With fewer than three arguments this throws, and the catch turns that into the
				// usage message and exit code 6.
				string path = args[0];
				string paramName = args[1];
				string batchFilePath = args[2];

				// Get ConnectionString from params.xml file.
				XmlDocument xmlDocument = new XmlDocument();
				xmlDocument.Load(path);
				// Selects the value attribute of the setParameter element whose name attribute
				// equals paramName; if none matches, the next line throws and the run ends with 6.
				string connStrXpath = "/parameters/setParameter[@name='" + paramName + "']/@value";
				XmlNode connectionStringNode = xmlDocument.SelectSingleNode(connStrXpath);
				string connectionString = connectionStringNode.InnerText;
				// This builder exists only for logging, so masking its password leaves the values
				// parsed below unchanged.
				SqlConnectionStringBuilder logBuilder = new SqlConnectionStringBuilder(connectionString);
				if (!string.IsNullOrEmpty(logBuilder.Password))
				{
					logBuilder.Password = "*****";
				}
				Console.WriteLine(logBuilder.ConnectionString);

				// Parse ConnectionString
				SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
				string dataSource = connectionStringBuilder.DataSource;
				string initialCatalog = connectionStringBuilder.InitialCatalog;
				string userId = connectionStringBuilder.UserID;
				string password = connectionStringBuilder.Password;

				// Execute CMD
				Process process = new Process();
				process.StartInfo.CreateNoWindow = true;
				process.StartInfo.UseShellExecute = false;
				process.StartInfo.RedirectStandardError = true;
				process.StartInfo.RedirectStandardOutput = true;
				process.StartInfo.FileName = batchFilePath;
				// Each value goes in as its own argument, so the script receives them as four
				// positional arguments in this order.
				Array.ForEach(new[] { dataSource, initialCatalog, userId, password }, process.StartInfo.ArgumentList.Add);
				process.Start();
				// Standard error is drained asynchronously while standard output is read to the
				// end, so neither redirected pipe is left unread.
				process.BeginErrorReadLine();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				int exitCode = process.ExitCode;
				Console.WriteLine("Exit Code=" + exitCode);
				Console.WriteLine("---------------------------------------------------");
				Console.WriteLine(output);
				Console.WriteLine("---------------------------------------------------");

				if (exitCode == 0)
				{
					Console.WriteLine("DB Upgrade successful!");
				}
				else if (exitCode == 2)
				{ 
					Console.WriteLine("ERROR: Please provide the required missing info ServerName\\DBName"); 
				}
				else if (exitCode == 3)
				{ 
					Console.WriteLine("ERROR: index.txt was not found. The DB upgrade has terminated"); 
				}
				else if (exitCode == 4)
				{ 
					Console.WriteLine("ERROR: Could not create SQL file. The DB upgrade has terminated"); 
				}
				else if (exitCode == 5)
				{   
					Console.WriteLine("ERROR: DB upgrade failed. The changes are Rolled back"); 
				}
				else
				{
					Console.WriteLine("ERROR: " + exitCode);
				}
				// The script's exit code is passed through unchanged.
				Environment.Exit(exitCode);

			}
			catch (Exception e)
			{
				Console.WriteLine("Usage: UpgradeDbWrapper.exe [paramsFilePath] [connStrParamName] [upgradeDbBatchFilePath]");
				Console.WriteLine(e);
				Environment.Exit(6);
			}
		}
	}
}
