using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Configuration;
using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Report
{
	/// <summary>
	/// Base tools for generating and writing HTML and XML reports.
	/// 
	/// HTML and XML files are generated, HTML own functionalities are added in contrary to strategy pattern!
	/// </summary>
	public class ReportGenerator
	{
		#region Private Members

		private string m_Id;
		private string m_ReportTitle;
		private string m_TargetPath;
		private string m_FileNameBase;
		private bool m_ReplaceNewerFiles = true;

		private XmlDocument m_Document;
		private XmlNode m_RootNode;
		private XmlNode m_ReportInfoNode;

		private HtmlGenerator m_DocumentHtml;
		private HtmlNode m_HeadNode;
		private HtmlNode m_BodyNode;

		private string m_SettingName;
		private string m_SectionName;

		private bool m_onlyXml = false;

		#endregion

		#region Public Members

		/// <summary>
		/// Default constructor. Use this if you want to enable UserProfiles
		/// </summary>
		/// <param name="id">Unique id</param>
		/// <param name="reportTitle">Title appearing in the report</param>
		/// <param name="fileNameBase">Basefilename of the generated files</param>
		public ReportGenerator(string id, string reportTitle, string fileNameBase)
			: this(id, reportTitle, string.Empty, fileNameBase, "User Management/Reports/", "UserManagementReports")
		{
			// The base constructor has already set the setting and section names, so the saved
			// recent path and file name can override its defaults here.
			ReportGeneratorSettings settings;
			if (LogonData.AreUserProfilesSupported)
			{
				settings = new ReportGeneratorSettings();
				LogonData.ReadUserProfileSetting(SettingName, settings);
			}
			else
			{
				// Without user profiles the settings are keyed by the raw id, matching what
				// SaveSettings writes in that case.
				settings = CmConfiguration.ReadUserSetting<ReportGeneratorSettings>(SectionName, m_Id);
				if (settings == null)
				{
					settings = new ReportGeneratorSettings();
				}
			}

			m_TargetPath = settings.RecentPath;
			m_FileNameBase = settings.RecentFileName;

			// An empty saved path or name falls back to the defaults, so a first run still has
			// somewhere to write.
			if (string.IsNullOrEmpty(m_TargetPath))
			{
				m_TargetPath = DefaultTargetPath;
			}
			if (string.IsNullOrEmpty(m_FileNameBase))
			{
				// Specify default Name
				m_FileNameBase = fileNameBase;
			}
		}

		/// <summary>
		/// Non user profile constructor. Use this in templates.
		/// </summary>
		/// <param name="id">Unique id</param>
		/// <param name="reportTitle">Title appearing in the report</param>
		/// <param name="userDefinedTargetPath">User defined target path</param>
		/// <param name="fileNameBase">Basefilename of the generated files</param>
		/// <param name="settingName">SysSetting name id</param>
		/// <param name="sectionName">CmConfiguration Section name</param>
		public ReportGenerator(string id, string reportTitle, string userDefinedTargetPath, string fileNameBase, string settingName, string sectionName)
		{
			m_Id = id;
			m_FileNameBase = fileNameBase;
			m_ReportTitle = reportTitle;
			if (string.IsNullOrEmpty(m_ReportTitle))
			{
				m_ReportTitle = "Report";
			}
			var version = Brimerel.Chromeleon.ProductInfo.Version;
			// The setting name is the given prefix with the id appended, e.g. "User
			// Management/Reports/" plus "Users" gives "User Management/Reports/Users".
			SettingName = settingName + m_Id;
			SectionName = sectionName;
			m_TargetPath = userDefinedTargetPath;
			if (string.IsNullOrEmpty(m_TargetPath))
			{
				m_TargetPath = DefaultTargetPath;
			}
		}

		/// <summary>
		/// The title of the generated report.
		/// </summary>
		public string ReportTitle
		{
			get
			{
				// Never returns null even if null was assigned, so title nodes always get text.
				return m_ReportTitle ?? string.Empty;
			}
			set
			{
				m_ReportTitle = value;
			}
		}

		/// <summary>
		/// Return the default path where reports are saved.
		/// </summary>
		public static string DefaultTargetPath
		{
			get
			{
				// Reports go to a "Chromeleon" folder under the user's documents folder.
				string path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				path = Path.Combine(path, "Chromeleon");
				return path;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to replace newer files in the target path folder.
		/// </summary>
		/// <value>
		/// <c>true</c> if replace newer files; otherwise, <c>false</c>.
		/// </value>
		public bool ReplaceNewerFiles
		{
			get { return m_ReplaceNewerFiles; }
			set { m_ReplaceNewerFiles = value; }
		}

		/// <summary>
		/// The target folder the report will be written to. Related files 
		/// (e.g. images) will be written to a subfolder of this folder too.
		/// </summary>
		public string TargetPath
		{
			get
			{
				return m_TargetPath;
			}
			set
			{
				m_TargetPath = value;
			}
		}

		/// <summary>
		/// The name of the folder that holds related files (like images).
		/// This folder is created automatically in the <see cref="TargetPath"/>
		/// path.
		/// </summary>
		public string RelatedFilesFolderName
		{
			get
			{
				return "Report Resources";
			}
		}

		/// <summary>
		/// A string used as base for targetfilenames. E.g. "MyReport" for 
		/// a filename "MyReport.html". The user files are made unique, 
		/// so multiple reports can be created in the same <see cref="TargetPath"/> folder.
		/// </summary>
		public string FileNameBase
		{
			get
			{
				return m_FileNameBase;
			}
			set
			{
				m_FileNameBase = value;
			}
		}

		/// <summary>
		/// Generate a xml report only
		/// </summary>
		public bool OnlyXml
		{
			get
			{
				return m_onlyXml;
			}
			set
			{
				m_onlyXml = value;
			}
		}

		/// <summary>
		/// The root xml node of the Xml document. E.g. to add an user comment.
		/// </summary>
		public XmlNode RootNode
		{
			// These node accessors throw until PrepareReport has built the documents; HeadNode and
			// BodyNode also stay null when OnlyXml is set.
			get
			{
				if (m_RootNode == null)
				{
					throw new InvalidOperationException("PrepareReport has not been called.");
				}
				return m_RootNode;
			}
		}

		/// <summary>
		/// The "report info" xml node of the Xml document. E.g. to add a certificate
		/// name.
		/// </summary>
		public XmlNode ReportInfoNode
		{
			get
			{
				if (m_ReportInfoNode == null)
				{
					throw new InvalidOperationException("PrepareReport has not been called.");
				}
				return m_ReportInfoNode;
			}
		}

		/// <summary>
		/// The head xml node of the HMTL document. E.g. to add style sheets.
		/// </summary>
		public HtmlNode HeadNode
		{
			get
			{
				if (m_HeadNode == null)
				{
					throw new InvalidOperationException("PrepareReport has not been called.");
				}
				return m_HeadNode;
			}
		}

		/// <summary>
		/// The body xml node of the HMTL document. E.g. to add badge tables.
		/// </summary>
		public HtmlNode BodyNode
		{
			get
			{
				if (m_BodyNode == null)
				{
					throw new InvalidOperationException("PrepareReport has not been called.");
				}
				return m_BodyNode;
			}
		}

		public string SectionName
		{
			get { return m_SectionName; }
			set { m_SectionName = value; }
		}

		public string SettingName
		{
			get { return m_SettingName; }
			set { m_SettingName = value; }
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Ensures existence of a "Report Ressources" folder in the target path,
		/// containing all ressoures needed by an HTML report.
		/// </summary>
		private void CreateAssociatedFiles()
		{
			string targetPath = Path.Combine(m_TargetPath,
				this.RelatedFilesFolderName);
			if (!Directory.Exists(targetPath))
			{
				Directory.CreateDirectory(targetPath);
			}

			string targetFilepath;

			// The background image is written only once and never overwritten, so a replaced file
			// in the resources folder is kept.
			targetFilepath = Path.Combine(targetPath, "Background.jpg");
			if (!File.Exists(targetFilepath))
			{
				try
				{
					Bitmap img = ReportResources.Background;
					// image has no related file, so created from ressources
					img.Save(targetFilepath, ImageFormat.Jpeg);
				}
				catch (Exception ex)
				{
					string message = string.Format(
						CultureInfo.CurrentCulture,
						ReportResources.ErrorWritingReportFile_2,
						targetFilepath,
						ex.Message);
					// Any failure while saving is wrapped with the file path so the user sees
					// which file could not be written.
					throw new UserManagementException(message, ex);
				}
			}
		}

		/// <summary>
		/// Makes sure that two existing files of the same name remain together.
		/// </summary>
		private void RenameOldReportFiles()
		{
			// Without a base name the paths below would collapse to ".html" and ".xml", so this is
			// refused outright.
			if (string.IsNullOrEmpty(m_FileNameBase))
			{
				throw new InvalidOperationException();
			}
			string oldHtmlFilePath = Path.Combine(m_TargetPath, m_FileNameBase + ".html");
			string oldXmlFilePath = Path.Combine(m_TargetPath, m_FileNameBase + ".xml");
			if (!File.Exists(oldHtmlFilePath) && !File.Exists(oldXmlFilePath))
			{
				// no renaming needed
				return;
			}

			// Starting at -1 makes the first free number 0 when no numbered copies exist yet.
			int maxNr = -1;

			string prefix = m_FileNameBase + "_";
			int prefixLen = prefix.Length;
			var existingFiles = Directory.GetFiles(m_TargetPath);
			foreach (string file in existingFiles)
			{
				string name = Path.GetFileNameWithoutExtension(file);
				// Only names of the form base_N count, compared case-insensitively; e.g. with
				// "Users_0" and "Users_4" present the next number is 5.
				if (name.Length > prefixLen &&
					String.Compare(name.Substring(0, prefixLen), prefix,
						true, CultureInfo.InvariantCulture) == 0)
				{
					string rest = name.Substring(prefixLen);
					int nr;
					if (int.TryParse(rest, NumberStyles.Integer,
						CultureInfo.InvariantCulture, out nr) &&
						nr > maxNr)
					{
						maxNr = nr;
					}
				}
			}
			int newPrefixNr = maxNr + 1;
			string newPrefixPath = Path.Combine(m_TargetPath,
				string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, newPrefixNr));
			string newHtmlFilePath = newPrefixPath + ".html";
			string newXmlFilePath = newPrefixPath + ".xml";
			// Both extensions are checked, so an html and xml pair always share one free number
			// even if only one of them existed under it.
			while (File.Exists(newHtmlFilePath) || File.Exists(newXmlFilePath))
			{
				newPrefixNr++;
				newPrefixPath = Path.Combine(m_TargetPath,
					string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, newPrefixNr));
				newHtmlFilePath = newPrefixPath + ".html";
				newXmlFilePath = newPrefixPath + ".xml";
			}

			// Each file is moved only if present, so a lone html or xml report is still renamed.
			if (File.Exists(oldHtmlFilePath))
			{
				File.Move(oldHtmlFilePath, newHtmlFilePath);
			}
			if (File.Exists(oldXmlFilePath))
			{
				File.Move(oldXmlFilePath, newXmlFilePath);
			}
		}

		private static void Transform(string xmlFileName, string xsltFileName,
			string htmlFileName)
		{
			var xmlDoc = new XPathDocument(xmlFileName);
			var xslTrans = new XslCompiledTransform();
			xslTrans.Load(xsltFileName);

			// The writer is closed only on success; an exception in Transform leaves the file
			// handle open until collection.
			var htmlFile = new XmlTextWriter(htmlFileName, System.Text.Encoding.UTF8);
			xslTrans.Transform(xmlDoc, null, htmlFile);
			htmlFile.Close();
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Stores the current path and base name so the next generator with this id starts from
		/// them.
		/// </summary>
		public void SaveSettings()
		{
			ReportGeneratorSettings settings = new ReportGeneratorSettings();
			settings.RecentPath = m_TargetPath;
			settings.RecentFileName = m_FileNameBase;
			if (LogonData.AreUserProfilesSupported)
			{
				LogonData.WriteUserProfileSetting(SettingName, settings);
			}
			else
			{
				// Use the given id instead of the settingsName
				SettingName = m_Id;
				CmConfiguration.WriteUserSetting(SectionName, SettingName, settings);
			}
		}

		/// <summary>
		/// Create the Xml document.
		/// </summary>
		private void PrepareXmlDocument()
		{
			// create XML document
			m_Document = new XmlDocument();
			m_Document.AppendChild(m_Document.CreateXmlDeclaration("1.0", "utf-8", null));
			m_RootNode = m_Document.AddNode("Report");
			m_ReportInfoNode = m_RootNode.AddNode("ReportInfo");
			// Operator, time, computer and application are written only for a logged-on user;
			// otherwise ReportInfo stays empty.
			if (LogonData.IsLoggedOn)
			{
				m_ReportInfoNode.AddNode("Operator", LogonData.LoggedOnUser.Name);
				m_ReportInfoNode.AddNode("OperatorFullName", LogonData.LoggedOnUser.FullName);
				DateTime now = DateTime.Now;
				m_ReportInfoNode.AddNode("Time", now);
				// Resolving "localhost" through DNS yields the full host name, but may throw if
				// name resolution fails.
				string computer = Dns.GetHostEntry("localhost").HostName;
				m_ReportInfoNode.AddNode("Computer", computer);
				XmlNode applicationNode = m_ReportInfoNode.AddNode("Application");
				applicationNode.AddAttribute("name", LogonData.ApplicationName);
				applicationNode.AddAttribute("version", LogonData.ApplicationVersion);
			}
		}

		/// <summary>
		/// Create HTML document.
		/// </summary>
		private void PrepareHtmlDocument()
		{
			// In XML-only mode no HTML document exists, so HeadNode and BodyNode throw afterwards.
			if (m_onlyXml)
			{
				return;
			}
			// create HTML document
			m_DocumentHtml = new HtmlGenerator();
			m_HeadNode = m_DocumentHtml.AddNode("head");
			m_BodyNode = m_DocumentHtml.AddNode("body");
			m_HeadNode.AddNode("title", ReportTitle);
			// Double carriage returns in the stored stylesheet are turned into newlines before
			// embedding.
			m_HeadNode.AddNode("style", ReportResources.HtmlStyle.Replace(
					"\r\r", "\n"))
				.AddAttribute("type", "text/css");
			m_HeadNode.AddBarChartStyle();
			// add body to page
			m_BodyNode.AddNode("h1", ReportTitle);
			var computer = Dns.GetHostEntry("localhost").HostName;
			string application = LogonData.ApplicationName ?? string.Empty;
			if (!string.IsNullOrEmpty(LogonData.ApplicationVersion))
			{
				// The version is appended in parentheses only when known, e.g. "App (1.2)".
				application += " (" + LogonData.ApplicationVersion + ")";
			}
			DateTimeOffset now = DateTimeOffset.Now;
			string time = now.ToString();

			if (LogonData.IsLoggedOn)
			{
				m_BodyNode.AddLabelAndValue(
					ReportResources.HTML_CREATED_BY, LogonData.LoggedOnUser.ToCombinedString());
			}
			m_BodyNode.AddLabelAndValue(ReportResources.HTML_ON_COMPUTER, computer);
			m_BodyNode.AddLabelAndValue(ReportResources.HTML_APPLICATION, application);
			m_BodyNode.AddLabelAndValue(ReportResources.HTML_TIME, time);
		}

		/// <summary>
		/// Prepares the report.
		/// </summary>
		/// <remarks>
		///		Must only be called once.
		///</remarks>
		public void PrepareReport()
		{
			// An empty base name falls back to the id, so Write and OpenReport always have a file
			// name.
			if (string.IsNullOrEmpty(m_FileNameBase))
			{
				m_FileNameBase = m_Id;
			}
			PrepareXmlDocument();
			PrepareHtmlDocument();
		}

		/// <summary>
		/// Write the report document to disk.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		/// If the document is not yet prepared by a call to <see cref="PrepareReport"/>.
		/// </exception>
		public void Write()
		{
			if (m_Document == null)
			{
				throw new InvalidOperationException("PrepareReport has not been called.");
			}

			// A new folder cannot hold old reports, so renaming runs only when the folder already
			// existed.
			if (!Directory.Exists(m_TargetPath))
			{
				Directory.CreateDirectory(m_TargetPath);
			}
			else
			{
				// Old reports are moved aside before writing, so the newest report always keeps
				// the plain base name.
				RenameOldReportFiles();
			}

			string xmlFileName = Path.Combine(m_TargetPath, m_FileNameBase + ".xml");
			string htmlFileName = Path.Combine(m_TargetPath, m_FileNameBase + ".html");

			try
			{
				m_Document.Save(xmlFileName);
			}
			catch (Exception ex)
			{
				string message = string.Format(
					CultureInfo.CurrentCulture,
					ReportResources.ErrorWritingReportFile_2,
					xmlFileName,
					ex.Message);
				throw new UserManagementException(message, ex);
			}

			if (!m_onlyXml)
			{
				try
				{
					m_DocumentHtml.Save(htmlFileName);
				}
				catch (Exception ex)
				{
					string message = string.Format(
						CultureInfo.CurrentCulture,
						ReportResources.ErrorWritingReportFile_2,
						htmlFileName,
						ex.Message);
					throw new UserManagementException(message, ex);
				}
				// Resources are created after the HTML is saved, since only the HTML report refers
				// to them.
				CreateAssociatedFiles();
			}
		}

		/// <summary>
		/// Automatically opens the generated report in the appropriate application.
		/// </summary>
		public void OpenReport()
		{
			string reportFilePath = Path.Combine(m_TargetPath, m_FileNameBase + ".html");
			try
			{
				// Starting a file path opens it with the program associated with its extension.
				System.Diagnostics.Process.Start(reportFilePath); // work like ShellExecuter
			}
			catch (Exception ex)
			{
				// Failure to open is reported to the user instead of being thrown, since the
				// report is already written.
				ChromeleonExceptionHandler.ReportError(ex, string.Format(
					CultureInfo.CurrentCulture, ReportResources.ErrorOpeningReport_1, reportFilePath));
			}
		}

		#endregion
	}

	/// <summary>
	/// Field member names are the stored keys; renaming them would stop older saved settings from
	/// loading.
	/// </summary>
	[CmDataContract]
	class ReportGeneratorSettings
	{
		[CmDataMember(MemberName = "RecentPath")]
		private string m_RecentPath;

		[CmDataMember(MemberName = "RecentFileName")]
		private string m_RecentFileName;

		/// <summary>
		/// Default constructor for serialization
		/// </summary>
		public ReportGeneratorSettings()
		{
		}

		public string RecentPath
		{
			get
			{
				return m_RecentPath;
			}
			set
			{
				m_RecentPath = value;
			}
		}

		public string RecentFileName
		{
			get
			{
				return m_RecentFileName;
			}
			set
			{
				m_RecentFileName = value;
			}
		}
	}
}
