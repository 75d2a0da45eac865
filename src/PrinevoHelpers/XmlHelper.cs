using UnityEngine;
using System.Xml;

namespace PrinevoHelpers
{
    /// <summary>
    /// Holds one loaded document for the instance FindNode; the static helpers work on any node.
    /// </summary>
    public class XmlHelper
    {
        public XmlDocument m_Xml;

        public XmlHelper() { }

        //Open XML to read data from
        public void LoadXml(string FilePath)
        {
            // Resources.Load returns null when no TextAsset exists at FilePath, and reading
            // DataFile.text then throws.
            TextAsset DataFile = (TextAsset)Resources.Load(FilePath, typeof(TextAsset));
            m_Xml = new XmlDocument();
            // No resolver is set, so external DTDs and entities are not fetched while the text is
            // parsed.
            m_Xml.XmlResolver = null;
            m_Xml.LoadXml(DataFile.text);
        }


        //Find a node at the top level (document).
        //Top level is defined by a header, followed by this format:
        //       <Name>
        //          Anything inside this level is inside this node
        //       </Name>
        public XmlNode FindNode(string Name)
        {
            // Enumerating the document walks only its direct children, so this matches the root
            // element (or a declaration or comment by name), never a nested one.
            foreach (XmlNode CurrentNode in m_Xml)
            {
                //Check friendly name
                if (CurrentNode.Name == Name)
                {
                    return CurrentNode;
                }
            }

            return null;
        }

        //Find a node within a node using the child tag
        //ChildNodeName is whatever follows the < and is before the >.
        //       <Name>
        //          Anything inside this level is inside this node
        //       </Name>
        public static XmlNode FindNode(XmlNode ParentNode, string ChildNodeName)
        {
            // Returns the first matching child only; later duplicates are reached through
            // FindNextNodeSameType.
            foreach (XmlNode CurrentNode in ParentNode.ChildNodes)
            {
                //Check friendly name
                if (CurrentNode.Name == ChildNodeName)
                {
                    return CurrentNode;
                }
            }

            return null; //not found, all done
        }
        
        //Will find a node of the same type that follows in the same level as a given node.
        //Best example of how it is used is with dialog, e.g.
        //  
        //        <Dialog  <---- Start design in this node, which would be the SameAsNode
        //          <Text>Hello</Text>
        //        </Dialog>
        //        <Dialog> <--- This is found passed on the same level node, name, etc
        //          <Text>Bye</Text>
        //        </Dialog>
        //
        //Note the use of the sibling, this moves one level at a time in the same order from
        //top to bottom
        public static XmlNode FindNextNodeSameType(XmlNode SameAsNode)
        {
            // Walks forward only; earlier siblings are never returned, and a null result means
            // SameAsNode was the last of its name at this level.
            for (XmlNode CurrentNode = SameAsNode.NextSibling; CurrentNode != null; CurrentNode = CurrentNode.NextSibling)
            {
                //Check friendly name
                if (CurrentNode.Name == SameAsNode.Name)
                {
                    return CurrentNode;
                }
            }

            return null; //not found, all done
        }

        //Search and total the number of nodes in a parent node with the same name
        //Example:
        //      <Moves>
        //        <Masterball /> <--- These are all counted to return 4
        //        <Masterball />
        //        <Masterball />
        //        <Masterball />
        //      </Moves>
        public static int CountNodes(XmlNode Parent, string Name)
        {
            int i = 0;
            // Only direct children are counted; matching elements nested deeper add nothing, and
            // an empty parent gives 0.
            foreach (XmlNode CurrentNode in Parent)
            {
                if (CurrentNode.Name == Name)
                {
                    i++;
                }
            }

            return i;
        }

        //Search for an attribute in a node;
        //Example:
        //    <Moves>
        //        <Masterball> <--- A node can have one or more attribute. <Name Value=0/>, <Name Low=0 High=5/>, <Name CanEat = true/>
        //              <Effective Against = "100"/>   
        //        </Masterball> 
        //        <Rasberry>
        //              <Effective Against = "50"/> 
        //        </Rasberry> 
        //     </Moves> 
        public static XmlAttribute FindAttribute(XmlNode Node, string AttributeName)
        {
            // Node.Attributes is null for non-element nodes such as text, so Node must be an
            // element.
            foreach (XmlAttribute Attribute in Node.Attributes)
            {
                if (Attribute.Name == AttributeName)
                {
                    return Attribute;
                }
            }

            return null;
        }

        //Find and return an attribute based upon its name as a string value

        public static string GetAttributeString(XmlNode Node, string AttributeName, string Default)
        {
            // A null node gives Default, so a FindNode miss can be passed straight in.
            if (Node == null)
            {
                return Default;
            }

            XmlAttribute Attribute = FindAttribute(Node, AttributeName);
            if (Attribute == null)
            {
                return Default;
            }

            return Attribute.InnerText;
        }

        public static int GetAttributeInt(XmlNode Node, string AttributeName, int Default)
        {
            if (Node == null)
            {
                return Default;
            }

            XmlAttribute Attribute = FindAttribute(Node, AttributeName);
            if (Attribute == null)
            {
                return Default;
            }

            // Convert.ToInt32 uses the current culture and throws on text like "2.5" or an empty
            // value; only a missing node or attribute gives Default.
            return (System.Convert.ToInt32(Attribute.InnerText));
        }

        public static float GetAttributeFloat(XmlNode Node, string AttributeName, float Default)
        {
            if (Node == null)
            {
                return Default;
            }

            XmlAttribute Attribute = FindAttribute(Node, AttributeName);
            if (Attribute == null)
            {
                return Default;
            }

            // Parsed with the invariant culture, so "1.5" reads the same on every machine locale;
            // a value such as "1,5" throws a FormatException rather than falling back to Default.
            return float.Parse(Attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
