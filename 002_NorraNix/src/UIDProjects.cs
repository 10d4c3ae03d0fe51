/*
 * Reads the project list file named in the application settings into a list of name and
 * project-file pairs, and separately pulls the database server and name out of a single project
 * file. The list is loaded once, in the constructor. Every XML or file error is swallowed, so a
 * bad list leaves Projects empty or holding only the entries read before the failure, and a bad
 * project file leaves both outputs null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows;

namespace NorraNix
{
    public class UIDProjects
    {
        public UIDProjects()
        {
            Populate();
        }

        public List<UIDProject> Projects { get { return projects; } }

        public static void DbaseInfo(string projectFile, out string dbServer, out string dbName)
        {
            // Both outputs start as null, so an early failure or a missing node leaves null; each
            // node that is found sets only its own output, so one can be set while the other stays
            // null.
            dbServer = null;
            dbName = null;

            XmlTextReader xmlReader = null;
            try
            {
                xmlReader = new XmlTextReader(projectFile);          // load the XML file using XmlTextReader
                xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                // With no resolver, external resources such as DTDs or entities are not fetched
                // while loading.
                xmlReader.XmlResolver = null;

                XmlDocument dataSet = new XmlDocument();
                dataSet.Load(xmlReader);

                // check if root element is 'el4projectfile'
                XmlNode rootElement = dataSet.DocumentElement;
                // The root must be el4projectfile with Version exactly "1"; a root without a
                // Version attribute makes the lookup throw, and the catch turns that into null
                // outputs.
                if (rootElement != null && rootElement.Name == "el4projectfile" && rootElement.Attributes["Version"].Value == "1")
                {
                    XmlNode node = rootElement.SelectSingleNode("dbserver");            // read dbServer node
                    if (node != null)
                    {
                        dbServer = node.InnerText;
                    }
                    node = rootElement.SelectSingleNode("dbname");                      // read dbName node
                    if (node != null)
                    {
                        dbName = node.InnerText;
                    }
                }
            }
            catch (Exception)
            {
                ;
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }
        }

        private void Populate()
        {
            // Assigned before the try, so Projects is a non-null list even when reading fails.
            projects = new List<UIDProject>();

            XmlTextReader xmlReader = null;
            try
            {
                string file = Properties.Settings.Default.uidProjectList;
                // With showAll false here, only projects marked public="true" are kept.
                bool showAll = false;

                xmlReader = new XmlTextReader(file);            // load the Xml file using XmlTextReader
                xmlReader.WhitespaceHandling = WhitespaceHandling.None;
                xmlReader.XmlResolver = null;

                XmlDocument dataSet = new XmlDocument();
                dataSet.Load(xmlReader);

                XmlNode rootElement = dataSet.DocumentElement;
                XmlNode projectsNode = rootElement.SelectSingleNode("Projects");
                if (projectsNode != null)
                {
                    foreach (XmlNode projectNode in projectsNode.SelectNodes("Project"))
                    {
                        XmlNode projectName = projectNode.SelectSingleNode("Name");
                        XmlNode projectFile = projectNode.SelectSingleNode("Project_file");
                        XmlAttribute publicAttr = projectNode.Attributes["public"];

                        // Entries missing either Name or Project_file are skipped silently.
                        if (projectName != null && projectFile != null)
                        {
                            // skip private projects (unless showAll is set)
                            if ((publicAttr != null && publicAttr.Value == "true") || showAll)
                            {
                                UIDProject project = new UIDProject(projectName.InnerText, projectFile.InnerText);
                                projects.Add(project);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                ;
            }
            finally
            {
                if (xmlReader != null)
                {
                    xmlReader.Close();
                }
            }
        }

        public class UIDProject
        {
            public UIDProject(string projectName, string projectFile)
            {
                ProjectName = projectName;
                ProjectFile = projectFile;
            }

            public string ProjectName { get; set; }
            public string ProjectFile { get; set; }
        }

        private List<UIDProject> projects;
    }
}
