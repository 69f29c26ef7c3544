/*
 * Reads and writes settings in one XML file whose path is fixed at construction. The constructor
 * throws if the file is absent, then parses it once into xmlDoc; a parse failure is recorded in
 * validFile instead of thrown. GetNodeText, GetNode and GetRootChildNodeList work on that cached
 * document. GetSubsection, GetSectionEntry and SetSectionEntry load the file again on every call,
 * so they see the current contents on disk, including earlier writes that the cached document does
 * not reflect. The section methods expect section elements whose children are each identified by a
 * name attribute.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;

namespace Theta
{
    public class clsXML
    {
        string xmlFile;
        bool validFile = false;
        XmlDocument xmlDoc = null;

        public clsXML(string filename)
        {
            xmlFile = filename;
            FileInfo fileInfo = new FileInfo(xmlFile);
            if (!fileInfo.Exists)
            {
                validFile = false;
                throw new System.SystemException("File does not exist");
            }
            validFile = true;
            xmlDoc = new XmlDocument();
            // With no resolver, the loader does not fetch external DTDs or entities the file
            // refers to.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(xmlFile);
            }
            catch
            {
                // A malformed file leaves the object constructed. The path-walking getters then
                // throw, and GetRootChildNodeList returns null.
                validFile = false;
            }
        }

        public bool ValidFile
        {
            get { return validFile; }
        }

        /// <summary>
        /// Follows SubSections as a path of element names, starting from the root's children and
        /// taking the first child with the matching name at each level. It returns the InnerText of
        /// the last node reached. Example: ["a", "b"] returns the text of the first b under the
        /// first a under the root. An empty path or any missing step returns "".
        /// </summary>
        public string GetNodeText(string[] SubSections)
        {
            string d = "";
            if (validFile)           // Valid file
            {
                // Get the root childnodes
                XmlNodeList subsectionNodeList = xmlDoc.DocumentElement.ChildNodes;
                XmlNodeList childNodeList = null;
                string testInnerText = "";

                int i = 0;
                while (i < SubSections.Length)
                {
                    bool foundsub = false;
                    for (int j = 0; j < subsectionNodeList.Count; j++)
                    {
                        XmlNode node2 = subsectionNodeList[j];
                        if (node2.Name == SubSections[i])
                        {
                            foundsub = true;
                            childNodeList = node2.ChildNodes;
                            testInnerText = node2.InnerText;
                            // Setting j to the count ends the search at the first match.
                            j = subsectionNodeList.Count;
                        }
                    }
                    if (foundsub)
                    {
                        i++;
                        subsectionNodeList = childNodeList;
                        if (i == SubSections.Length)
                        {
                            d = testInnerText;
                        }
                    }
                    else
                    {
                        // A missing name ends the walk with d still "".
                        i = SubSections.Length;
                    }
                }
            }                       // Valid file
            else
            {
                throw new System.SystemException("File not found");
            }

            return d;       // Sets d to the value under this tag.
        }

        /// <summary>
        /// Compares the root element's name exactly, case included, using the cached document.
        /// </summary>
        public bool HasRoot(string rootname)
        {
            bool hasroot = false;
            if (xmlDoc.DocumentElement.Name == rootname)
            {
                hasroot = true;
            }
            return hasroot;
        }

        /// <summary>
        /// Same walk as GetNodeText, but returns the node itself, or null when the path is empty or
        /// a step is missing.
        /// </summary>
        public XmlNode GetNode(string[] SubSections)
        {
            XmlNode d = null;
            if (validFile)           // Valid file
            {
                // Get the root childnodes
                XmlNodeList subsectionNodeList = xmlDoc.DocumentElement.ChildNodes;
                XmlNodeList childNodeList = null;
                XmlNode prevNode = null;

                int i = 0;
                while (i < SubSections.Length)
                {
                    bool foundsub = false;
                    for (int j = 0; j < subsectionNodeList.Count; j++)
                    {
                        XmlNode node2 = subsectionNodeList[j];
                        if (node2.Name == SubSections[i])
                        {
                            foundsub = true;
                            childNodeList = node2.ChildNodes;
                            prevNode = node2;
                            j = subsectionNodeList.Count;
                        }
                    }
                    if (foundsub)
                    {
                        i++;
                        subsectionNodeList = childNodeList;
                        if (i == SubSections.Length)
                        {
                            d = prevNode;
                        }
                    }
                    else
                    {
                        i = SubSections.Length;
                    }
                }
            }                       // Valid file
            else
            {
                throw new System.SystemException("File not found");
            }
            return d;       // Sets d to the this node.
        }

        /// <summary>
        /// Unlike the path getters, this returns null for an unparsed file instead of throwing.
        /// </summary>
        public XmlNodeList GetRootChildNodeList()
        {
            XmlNodeList retList = null;
            if (validFile)           // Valid file
            {
                retList = xmlDoc.DocumentElement.ChildNodes;
            }
            return retList;       // Returns the root node's childnodes.
        }

        /// <summary>
        /// GetElementsByTagName matches elements named Section at any depth, in document order. The
        /// first child named SubSection among them wins, and "" means there is none. The local
        /// validFile reflects only this fresh load, not the constructor's result.
        /// </summary>
        public string GetSubsection(string Section, string SubSection)
        {
            string d = "";
            bool validFile = true;

            // READ XML FILE
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(xmlFile);
            }
            catch
            {
                validFile = false;
            }
            if (validFile)           // Valid file
            {
                XmlNodeList nodeList = doc.GetElementsByTagName(Section);

                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlNodeList nodeList2 = nodeList[i].ChildNodes;
                    for (int j = 0; j < nodeList2.Count; j++)
                    {
                        XmlNode node2 = nodeList2[j];
                        if (node2.Name == SubSection)
                        {
                            // Found
                            return node2.InnerText;
                        }
                    }
                }
            }                       // Valid file
            else
            {
                throw new System.SystemException("File not found");
            }

            return d;       // Sets d to the value under this tag.
        }

        /// <summary>
        /// Searches the section elements by their name attribute, then that section's children by
        /// their name attribute, and returns the first match's text or "". A later section with the
        /// same name is searched when an earlier one lacks the entry. Every section, and every
        /// child of a matching section, needs a name attribute, because GetNamedItem gives null
        /// when it is absent.
        /// </summary>
        public string GetSectionEntry(string SectionName, string EntryName)
        {
            bool validFile = true;

            // READ XML FILE
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(xmlFile);
            }
            catch
            {
                validFile = false;
            }
            if (validFile)           // Valid file
            {
                XmlNodeList nodeList = doc.GetElementsByTagName("section");

                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlNode node = nodeList[i];
                    if (node.Attributes.GetNamedItem("name").Value == SectionName)
                    {
                        XmlNodeList nodeList2 = node.ChildNodes;
                        for (int j = 0; j < nodeList2.Count; j++)
                        {
                            XmlNode node2 = nodeList2[j];
                            if (node2.Attributes.GetNamedItem("name").Value == EntryName)
                            {
                                // Found
                                return node2.InnerText;
                            }
                        }
                    }
                }
            }                       // Valid file
            else
            {
                throw new System.SystemException("File Missing");
            }
            return "";
        }

        /// <summary>
        /// string.Format uses the current culture, so the decimal separator written for a double
        /// follows the machine's settings.
        /// </summary>
        public void SetSectionEntry(string SectionName, string EntryName, double data)
        {
            string d = string.Format("{0}", data);
            SetSectionEntry(SectionName, EntryName, d);
        }

        public void SetSectionEntry(string SectionName, string EntryName, int data)
        {
            string d = string.Format("{0}", data);
            SetSectionEntry(SectionName, EntryName, d);
        }

        /// <summary>
        /// Loads the file fresh and, unlike the readers, lets a load failure throw. The first
        /// section and entry whose name attributes match get the new text. A missing entry is added
        /// as an entry element, and a missing section is appended to the root together with that
        /// entry.
        /// </summary>
        public void SetSectionEntry(string SectionName, string EntryName, string data)
        {
            // READ XML FILE
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlFile);                  // Valid file
            int SectionNum = -1;
            int EntryNum = -1;
            XmlNodeList nodeList = doc.GetElementsByTagName("section");
            XmlNodeList nodeList2 = null;

            for (int i = 0; i < nodeList.Count; i++)
            {
                XmlNode node = (XmlNode)nodeList[i];
                // When several sections share the name and none holds the entry, SectionNum ends
                // at the last of them, so the new entry goes there.
                if (node.Attributes.GetNamedItem("name").Value == SectionName)
                {
                    SectionNum = i;
                    nodeList2 = node.ChildNodes;
                    for (int j = 0; j < nodeList2.Count; j++)
                    {
                        XmlNode node2 = nodeList2[j];
                        if (node2.Attributes.GetNamedItem("name").Value == EntryName)
                        {
                            // Entry exist!
                            EntryNum = j;
                            node2.InnerText = data;
                            // Setting both counters ends both loops at the first matching entry.
                            j = nodeList2.Count;
                            i = nodeList.Count;
                        }
                    }
                }
            }
            if (SectionNum >= 0)
            {
                if (EntryNum < 0)
                {
                    // Section exists, but entry does not
                    XmlNode nodeNew = doc.CreateElement("entry");
                    XmlAttribute nodeNewAttribute = doc.CreateAttribute("name");
                    nodeNewAttribute.Value = EntryName;
                    nodeNew.Attributes.Append(nodeNewAttribute);
                    nodeNew.InnerText = data;

                    XmlNode nodeNewSection = (XmlNode)nodeList[SectionNum];
                    nodeNewSection.AppendChild((XmlNode)nodeNew);
                }
            }
            else
            {
                // Section does not exist
                XmlNode nodeNew = doc.CreateElement("entry");
                XmlAttribute nodeNewAttribute = doc.CreateAttribute("name");
                nodeNewAttribute.Value = EntryName;
                nodeNew.Attributes.Append(nodeNewAttribute);
                nodeNew.InnerText = data;

                XmlNode nodeNewSection = doc.CreateElement("section");
                XmlAttribute nodeNewSectionAttribute = doc.CreateAttribute("name");
                nodeNewSectionAttribute.Value = SectionName;
                nodeNewSection.Attributes.Append(nodeNewSectionAttribute);
                nodeNewSection.AppendChild((XmlNode)nodeNew);

                doc.DocumentElement.AppendChild((XmlNode)nodeNewSection);
            }
            // Saving rewrites the whole file from this parsed document; the cached xmlDoc from the
            // constructor is not updated.
            doc.Save(xmlFile);
        }
    }
}
