using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Globalization;
using System.Reflection;
using System.IO;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Web;
using Microsoft.TeamFoundation;


namespace Obvelio.OfficeTFSConnector.Common
{
    /// <summary>  
    /// <para>
    /// OfficeTFSConnectorCommon.WorkItemHtmlGenerator class: Transform work item (WI)  
    /// in XML format into HTML format, which is for display in TFS host Browser control.
    /// </para>
    /// </summary> 
    public class WorkItemHtmlGenerator
    {
        

        /// <summary>
        /// GenerateHtml - Build Html from WI data.
        /// </summary>  
        public static string GenerateHtml(Dictionary<string, WIInfo> _wiInfoDictionary,
            List<WIHistoryItem> _wiHistory, List<WILink> _wiLinks,
            List<WIExternalLink> _wiExternalLinks, List<WIAttachment> _wiAttachment)
        {
            // create xml doc
            XmlDocument document = WorkItemHtmlGenerator.GenerateWiXml(_wiInfoDictionary,
                 _wiHistory, _wiLinks, _wiExternalLinks, _wiAttachment);

            // read the xsl file
            XslCompiledTransform compiledTransformation = WorkItemHtmlGenerator.GetSchemaForTransformation();

            // transform the xml data into html
            string html = WorkItemHtmlGenerator.TransformWIReport(document, compiledTransformation);

            // Each call loads and compiles the embedded stylesheet again. Stylesheet failures and
            // data failures inside GenerateWiXml surface as InvalidOperationException.
            return html;
        }


        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Generate work item XML 
        /// from all browser input arguments.
        /// </para>
        /// </summary> 
        private static XmlDocument GenerateWiXml(Dictionary<string, WIInfo> _wiInfoDictionary,
            List<WIHistoryItem> _wiHistory, List<WILink> _wiLinks, 
            List<WIExternalLink> _wiExternalLinks, List<WIAttachment> _wiAttachment)
        {
            // create xml doc
            XmlDocument document = new XmlDocument();

            // add xml declaration
            XmlDeclaration xmldecl = document.CreateXmlDeclaration("1.0", "UTF-8", "yes");
            document.AppendChild(xmldecl);

            // add wi element
            XmlElement elementWi = document.CreateElement("WorkItem");
            // XmlDocument allows only one root element, so everything else hangs below this node.
            document.AppendChild(elementWi);

            // add Classification, RevisionFields and Descriptions node
            XmlElement elementClassification = document.CreateElement("Classification");
            elementWi.AppendChild(elementClassification);

            XmlElement elementRevisionFields = document.CreateElement("RevisionFields");
            elementWi.AppendChild(elementRevisionFields);

            XmlElement elementDescription = document.CreateElement("Description");
            elementWi.AppendChild(elementDescription);

            XmlElement elementDiscussion = document.CreateElement("Discussion");
            elementWi.AppendChild(elementDiscussion);

            // add references node
            XmlElement elementReferences = document.CreateElement("References");
            elementWi.AppendChild(elementReferences);

            // add related vs hyperlinks
            XmlElement elementRelatedLinks = document.CreateElement("RelatedLinks");
            elementReferences.AppendChild(elementRelatedLinks);

            XmlElement elementHyperLinks = document.CreateElement("HyperLinks");
            elementReferences.AppendChild(elementHyperLinks);

            // add external vs attachment
            XmlElement elementExternalLinks = document.CreateElement("ExternalLinks");
            elementReferences.AppendChild(elementExternalLinks);

            XmlElement elementAttachments = document.CreateElement("Attachments");
            elementReferences.AppendChild(elementAttachments);

            // add wi data
            try
            {
                // Get time zone.
                string timeZoneOffset = GetLocalTimeZoneOffset(DateTime.Now);

                string timeZoneName = string.Empty;
                // Daylight saving is checked for the current moment only, so the zone name and
                // offset describe now, not the dates of the values shown.
                if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now))
                {
                    timeZoneName = TimeZone.CurrentTimeZone.DaylightName;
                }
                else
                {
                    timeZoneName = TimeZone.CurrentTimeZone.StandardName;
                }

                // Set attributes up on the WorkItem node.
                elementWi.SetAttribute("TimeZone", timeZoneName);
                elementWi.SetAttribute("Offset", timeZoneOffset);

                // Referenece names which sohuld not be shown in html.
                List<string> refNamesNotToLoadInHtml = new List<string>();
                refNamesNotToLoadInHtml.Add("System.PersonId");
                refNamesNotToLoadInHtml.Add("System.ExternalLinkCount");
                refNamesNotToLoadInHtml.Add("System.HyperLinkCount");
                refNamesNotToLoadInHtml.Add("System.AttachedFileCount");
                refNamesNotToLoadInHtml.Add("System.ChangedOrder");
                refNamesNotToLoadInHtml.Add("System.RevisedDate");
                refNamesNotToLoadInHtml.Add("System.AreaId");
                refNamesNotToLoadInHtml.Add("System.RelatedLinkCount");
                refNamesNotToLoadInHtml.Add("System.NodeName");
                refNamesNotToLoadInHtml.Add("System.NodeType");
                refNamesNotToLoadInHtml.Add("System.IterationId");
                refNamesNotToLoadInHtml.Add("System.History");

                // First load fields we want to show first.
                List<string> refNamesToLoadFirst = new List<string>();
                refNamesToLoadFirst.Add("System.AssignedTo");
                refNamesToLoadFirst.Add("System.State");
                refNamesToLoadFirst.Add("System.Reason");
                refNamesToLoadFirst.Add("System.ChangedBy");
                refNamesToLoadFirst.Add("System.ChangedDate");
                refNamesToLoadFirst.Add("System.CreatedBy");
                refNamesToLoadFirst.Add("System.CreatedDate");
                string wiRefName;
                WIInfo wiInfo;
                // These fields are appended before all others, in this order, so they lead the
                // RevisionFields section.
                foreach (string item in refNamesToLoadFirst)
                {
                    wiRefName = item;
                    // Every name in the first list must be a key in the dictionary. A missing key
                    // throws KeyNotFoundException, which the catch below passes on as
                    // InvalidOperationException.
                    wiInfo = _wiInfoDictionary[wiRefName];
                    AddObjectInWiDocument(document, elementClassification,
                            elementRevisionFields, elementDescription,
                            wiRefName, ref wiInfo);
                }

                // Iterate all elements.
                foreach (KeyValuePair<string, WIInfo> pair in _wiInfoDictionary)
                {
                    wiRefName = pair.Key;
                    wiInfo = pair.Value;

                    // Skip field which should not be loaded.
                    if (refNamesNotToLoadInHtml.IndexOf(wiRefName) != -1)
                    {
                        continue;
                    }

                    // Fields from refNamesToLoadFirst are loaded first, skip them from loading here.
                    if (refNamesToLoadFirst.IndexOf(wiRefName) != -1)
                    {
                        continue;
                    }

                    // Add element.
                    AddObjectInWiDocument(document, elementClassification,
                            elementRevisionFields, elementDescription,
                            wiRefName, ref wiInfo);
                }

                // Add discussion
                AddHistoryInWiDocument(_wiHistory, document, elementDiscussion);

                // Add links
                AddLinksInWiDocument(_wiLinks, document, elementRelatedLinks,
                     elementHyperLinks);

                // Add external links
                AddExternalLinksInWiDocument(_wiExternalLinks, document, elementExternalLinks);

                // Add attachments
                AddAttachmentsInWiDocument(_wiAttachment, document, elementAttachments);
            }                
            catch (Exception ex)
            {
                throw new InvalidOperationException("Exception in the GenerateWiXml method: " + ex.Message, ex);
            }

            return document;
        }
    

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Add attachments to WI data.
        /// </para>
        /// </summary> 
        private static void AddAttachmentsInWiDocument(List<WIAttachment> _wiAttachment, XmlDocument document,
            XmlElement elementAttachments)
        {
            XmlElement elementAttachment = null;

            // A null list throws here. That makes GenerateWiXml throw the same way a missing
            // field does.
            foreach (WIAttachment wiAttachment in _wiAttachment)
            {
                elementAttachment = document.CreateElement("Attachment");
                elementAttachments.AppendChild(elementAttachment);


                // Create ID element.
                    XmlElement elementId = document.CreateElement("ID");
                    XmlText textId = document.CreateTextNode(wiAttachment.id);
                    elementId.AppendChild(textId);
                    elementAttachment.AppendChild(elementId);

                // Create FileName element.
                XmlElement elementFileName = document.CreateElement("FileName");
                XmlText textFileName = document.CreateTextNode(
                    CleanLongText(wiAttachment.fileName));
                elementFileName.AppendChild(textFileName);
                elementAttachment.AppendChild(elementFileName);


                // Create Size element.
                XmlElement elementSize = document.CreateElement("Size");
                int sizeInKb = 0;
                try
                {
                    // The size text is read as bytes and divided with integer division by 1000,
                    // not 1024. "2500" gives 2 and "999" gives 0. Null gives 0 through Convert.
                    // Non-numeric or out-of-range text is caught and also leaves 0.
                    sizeInKb = Convert.ToInt32(wiAttachment.size) / 1000;
                }
                catch { }
                XmlText textSize = document.CreateTextNode(
                    sizeInKb.ToString());
                elementSize.AppendChild(textSize);
                elementAttachment.AppendChild(elementSize);


                // Create Comment element.
                XmlElement elementComment = document.CreateElement("Comment");
                XmlText textComment = document.CreateTextNode(
                    CleanLongText(wiAttachment.comment));
                elementComment.AppendChild(textComment);
                elementAttachment.AppendChild(elementComment);
            }
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Add external link to WI data.
        /// </para>
        /// </summary> 
        private static void AddExternalLinksInWiDocument(List<WIExternalLink> _wiExternalLinks, XmlDocument document,
            XmlElement elementExternalLinks)
        {
            XmlElement elementExternalLink = null;
                    
            foreach (WIExternalLink wiExternalLink in _wiExternalLinks)
            {
                string field = wiExternalLink.artifactName;
                string uri = wiExternalLink.uri;
                string comment = wiExternalLink.comment;

                bool add = false;

                string description = string.Empty;
                string artifact = string.Empty;

                if (string.Compare(field, "Fixed in Changeset", true) == 0)
                {
                    add = true;

                    description = "Changeset {0}";
                    artifact = "Fixed in Changeset";
                }

                if (string.Compare(field, "Source Code File", true) == 0)
                {
                    add = true;

                    description = "LatestItemVersion {0}";
                    artifact = "Source Code File";
                }

                if (string.Compare(field, "Test Result", true) == 0)
                {
                    add = true;

                    description = "TestResult {0}";
                    artifact = "Test Result";
                }

                if (add == true)
                {
                    elementExternalLink = document.CreateElement("ExternalLink");
                    elementExternalLinks.AppendChild(elementExternalLink);


                    // Create uri element.
                    XmlElement elementUri = document.CreateElement("Uri");
                    // Uri and Url both carry the raw uri text unchanged.
                    XmlText textUri = document.CreateTextNode(
                        uri);
                    elementUri.AppendChild(textUri);
                    elementExternalLink.AppendChild(elementUri);


                    // Create url element.
                    XmlElement elementUrl = document.CreateElement("Url");
                    XmlText textUrl = document.CreateTextNode(
                        uri);
                    elementUrl.AppendChild(textUrl);
                    elementExternalLink.AppendChild(elementUrl);


                    // Create element description.
                    ArtifactId artifactId = DecodeUri(uri);

                    XmlElement elementDescription = document.CreateElement("Description");
                    XmlText textDescription = document.CreateTextNode(
                        String.Format(description, artifactId.ToolSpecificId));
                    elementDescription.AppendChild(textDescription);
                    elementExternalLink.AppendChild(elementDescription);


                    // Create element artifact.
                    XmlElement elementArtifact = document.CreateElement("Artifact");
                    XmlText textArtifact = document.CreateTextNode(
                        artifact);
                    elementArtifact.AppendChild(textArtifact);
                    elementExternalLink.AppendChild(elementArtifact);


                    // Create element comment.
                    XmlElement elementComment = document.CreateElement("Comment");
                    XmlText textComment = document.CreateTextNode(
                        CleanLongText(comment));
                    elementComment.AppendChild(textComment);
                    elementExternalLink.AppendChild(elementComment);
                }
                
            }
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Add links info to WI data.
        /// </para>
        /// </summary> 
        private static void AddLinksInWiDocument(List<WILink> _wiLinks, XmlDocument document,
            XmlElement elementRelatedLinks, XmlElement elementHyperLinks)
        {
            XmlElement elementWiLink = null;

            foreach (WILink wiLink in _wiLinks)
            {
                WILinkType wiType = wiLink.wiLinkType;
                string field = wiLink.field;
                string value = wiLink.value;

                if (wiType == WILinkType.relatedLink)
                {
                    elementWiLink = document.CreateElement("Related");
                    elementRelatedLinks.AppendChild(elementWiLink);
                }

                if (wiType == WILinkType.hyperlink)
                {
                    elementWiLink = document.CreateElement("Hyperlink");
                    elementHyperLinks.AppendChild(elementWiLink);
                }

                // Create field element.
                XmlElement elementField = document.CreateElement(field);
                XmlText textField = document.CreateTextNode(
                    CleanLongText(value));
                elementField.AppendChild(textField);
                elementWiLink.AppendChild(elementField);
            }
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Add history item to WI data.
        /// </para>
        /// </summary> 
        private static void AddHistoryInWiDocument(List<WIHistoryItem> _wiHistory,
            XmlDocument document, XmlElement elementDiscussion)
        {
            XmlElement elementEntry = null;
            foreach (WIHistoryItem wiHistoryItem in _wiHistory)
            {
                elementEntry = document.CreateElement("Entry");
                elementDiscussion.AppendChild(elementEntry);

                // Empty parts are left out of the entry, so an Entry element may have no children.
                if (wiHistoryItem.changedBy != string.Empty)
                {
                    // Create changed by element.
                    XmlElement elementChangedBy = document.CreateElement("ChangedBy");
                    XmlText textChangedBy = document.CreateTextNode(wiHistoryItem.changedBy);
                    elementChangedBy.AppendChild(textChangedBy);
                    elementEntry.AppendChild(elementChangedBy);
                }

                if (wiHistoryItem.addedDate != string.Empty)
                {
                    // Create date element.
                    XmlElement elementAddedDate = document.CreateElement("AddedDate");
                    XmlText textAddedDate = document.CreateTextNode(wiHistoryItem.addedDate);
                    elementAddedDate.AppendChild(textAddedDate);
                    elementEntry.AppendChild(elementAddedDate);
                }

                if (wiHistoryItem.words != string.Empty)
                {
                    // Create text element.
                    XmlElement elementWords = document.CreateElement("Words");

                    // Unlike the other text fields, discussion words lose their line breaks
                    // instead of getting <br/>.
                    string wordsValue = CleanHTML(wiHistoryItem.words);

                    XmlText textwords = document.CreateTextNode(wordsValue);
                    elementWords.AppendChild(textwords);
                    elementEntry.AppendChild(elementWords);
                }
            }
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Add single WI to WI data.
        /// </para>
        /// </summary> 
        private static void AddObjectInWiDocument(XmlDocument document, XmlElement elementClassification,
            XmlElement elementRevisionFields, XmlElement elementDescription,
            string wiRefName, ref WIInfo wiInfo)
        {
            string wiName = wiInfo.name;
            string wiType = wiInfo.type;
            object wiValue = wiInfo.value;

            // Get value as string, clean it.
            string wiTextValue = string.Empty;
            if (wiValue != null)
            {
                if (wiValue is System.DateTime)
                {
                    // Make date in local string.
                    DateTime dt = Convert.ToDateTime(wiValue);
                    // DateTime values are shown in local time using the current culture's format.
                    // This matches the TimeZone and Offset attributes on the root. Values of
                    // Unspecified kind are treated as UTC by ToLocalTime.
                    wiTextValue = dt.ToLocalTime().ToString();
                }
                else
                {
                    wiTextValue = wiValue.ToString();
                }
            }

            // Translate path if node is or lays in tree.
            if (String.Compare(wiRefName, "System.AreaPath", true) == 0 ||
                String.Compare(wiRefName, "System.IterationPath", true) == 0)
            {
                wiTextValue = TranslatePath(wiTextValue);
            }

            // A null value or an empty result of the conversion above produces no element at all,
            // including for the description.
            if (wiTextValue == string.Empty)
            {
                // skip it
            }
            else if (string.Compare(wiRefName, "System.Description", true) == 0)
            {
                // create element inside of Description node
                XmlElement elementField = document.CreateElement("Text");
                XmlText textDescription = document.CreateTextNode(
                    CleanLongText(wiTextValue));
                elementField.AppendChild(textDescription);
                elementDescription.AppendChild(elementField);
            }
            else if (string.Compare(wiRefName, "System.Id", true) == 0 ||
                     String.Compare(wiRefName, "System.AreaPath", true) == 0 ||
                     String.Compare(wiRefName, "System.IterationPath", true) == 0 ||
                     string.Compare(wiRefName, "System.Title", true) == 0 ||
                     string.Compare(wiRefName, "System.WorkItemType", true) == 0)
            {
                // create element inside of classification node
                XmlElement elementField = document.CreateElement(wiRefName);
                XmlText textField = document.CreateTextNode(wiTextValue);
                elementField.AppendChild(textField);
                elementClassification.AppendChild(elementField);
            }
            else
            {
                // create element inside of RevisionField node
                // ex: <Field ReferenceName="System.Reason" Name="Reason" Type="String">
                //         <Value>New</Value>
                //     </Field>
                XmlElement elementField = document.CreateElement("Field");
                elementField.SetAttribute("ReferenceName", wiRefName);
                elementField.SetAttribute("Name", wiName);
                elementField.SetAttribute("Type", wiType);

                XmlElement elementValue = document.CreateElement("Value");
                XmlText textValue = document.CreateTextNode(
                    CleanLongText(wiTextValue));
                elementValue.AppendChild(textValue);
                elementField.AppendChild(elementValue);

                elementRevisionFields.AppendChild(elementField);
            }
        }
               
        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Remove CR LF and escape backslashes and quotes.
        /// </para>
        /// </summary> 
        private static string CleanHTML(string html)
        {
            // CRLF is removed as a unit before lone CR and LF. Backslashes are replaced before
            // quotes, so the backslash added in front of each quote is not itself turned into
            // &#92;. Example: "a\r\nb\c'd" becomes "ab&#92;c\'d".
            return html.Replace(Environment.NewLine, string.Empty).Replace("\n", string.Empty).Replace("\r", string.Empty).Replace(@"\", "&#92;").Replace(@"'", @"\'");
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Change CR LF to HTML meaning.
        /// </para>
        /// </summary> 
        private static string CleanLongText(string text)
        {
            string br = "<br/>";
            // Environment.NewLine ("\r\n" on Windows) is replaced first, so a CRLF pair becomes
            // one <br/> and not two. A lone CR or LF also becomes one <br/>. Quotes are escaped
            // after backslashes for the same reason as in CleanHTML. Example: "a\r\nb'c" becomes
            // "a<br/>b\'c".
            return text.Replace(Environment.NewLine, br).Replace("\n", br).Replace("\r", br).Replace(@"\", "&#92;").Replace(@"'", @"\'");
        }


        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Prepare WorkItem.xsl file and read its data.
        /// </para>
        /// </summary> 
        private static XslCompiledTransform GetSchemaForTransformation()
        {
            // read xml transformation from embedded schema file
            string resourcePath = "WorkItem.xsl";

            Stream xmlTransformationStream = null;
            XslCompiledTransform compiledTransformation = null;

            try
            {
                xmlTransformationStream = WorkItemHtmlGenerator.LoadImportXmlSchemaStream(resourcePath);
                if (xmlTransformationStream == null)
                {
                    throw new InvalidOperationException("Could not read xml transformation file.");
                }

                XmlReader xmlTransformation = XmlReader.Create(xmlTransformationStream);
                compiledTransformation = new XslCompiledTransform();
                compiledTransformation.Load(xmlTransformation);
            }
            catch (Exception ex)
            {
                // Any failure above, including the null-stream case, surfaces as
                // InvalidOperationException carrying only the original message.
                throw new InvalidOperationException("Exception in the GetSchemaForTransformation method: " + ex.Message);
            }
            finally
            {
                // XslCompiledTransform.Load reads the whole stylesheet when it is called, so the
                // stream can be closed right after.
                if (xmlTransformationStream != null)
                {
                    xmlTransformationStream.Close();
                }
            }

            return compiledTransformation;
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Load WorkItem.xsl stream.
        /// </para>
        /// </summary> 
        private static Stream LoadImportXmlSchemaStream(string embeddedResourceName)
        {
            // Locate and read the embedded resource.
            Stream XmlSchemaStream = null;

            try
            {
                XmlSchemaStream = WorkItemHtmlGenerator.EmbeddedResourcesHelper.GetEmbeddedResource(
                    Assembly.GetExecutingAssembly(), embeddedResourceName);
            }
            catch (FileLoadException ex)
            {
                throw new InvalidOperationException("Could not embedded resource.", ex);
            }
            catch (FileNotFoundException ex)
            {
                throw new InvalidOperationException("Could not find schema stream as embedded resource.", ex);
            }

            // Start reading at position 0. A missing resource is null, which the caller reports.
            if (XmlSchemaStream != null) XmlSchemaStream.Position = 0;

            return XmlSchemaStream;
        }       
        

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Tranforms report XML data 
        /// using specific XSL transformation.
        /// </para>
        /// </summary> 
        private static string TransformWIReport(XmlDocument reportDocument, XslCompiledTransform transformation)
        {
            if (reportDocument == null)
            {
                throw new ArgumentNullException("xmldoc",
                    "Method TransformAndShowWIReport() uses xmlDoc object which was not created");
            }
            if (transformation == null)
            {
                throw new ArgumentNullException("XslCompiledTransformation",
                    "Invalid xml transformation.");
            }

            // StringWriter
            string xmlHtml;
            StringWriter stringWriter = new StringWriter();

            // Use the style sheet to transform the XML into HTML    
            try
            {
                // No XSLT arguments are passed. The whole HTML output is buffered in memory before
                // it is returned.
                transformation.Transform(reportDocument, null, stringWriter);
                xmlHtml = stringWriter.ToString();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Exception in the TransformAndShowWIReport method: " + ex.Message);
            }
            finally
            {
                if (stringWriter != null)
                {
                    stringWriter.Close();
                }
            }

            return xmlHtml;
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Gets current timezone offset.
        /// </para>
        /// </summary> 
        private static string GetLocalTimeZoneOffset(DateTime dateTime)
        {
            // get it
            TimeSpan ts = TimeZone.CurrentTimeZone.GetUtcOffset(dateTime);
            // TimeSpan.ToString carries a "-" for negative offsets but no sign for positive ones.
            // +5:30 becomes "+05:30:00", -5:00 stays "-05:00:00", and zero stays "00:00:00" with
            // no sign.
            string offset = ts.ToString();

            string positiveSign = NumberFormatInfo.CurrentInfo.PositiveSign;
            string negativeSign = NumberFormatInfo.CurrentInfo.NegativeSign;

            if (ts > TimeSpan.Zero && offset.StartsWith(positiveSign) == false)
            {
                offset = positiveSign + offset;
            }
            else if (ts < TimeSpan.Zero && offset.StartsWith(negativeSign) == false)
            {
                offset = negativeSign + offset;
            }

            return offset;
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Constants needed for parsing artifact uris.
        /// </para>
        /// </summary> 
        internal static readonly string VSTFS = "vstfs:///";
        /// <summary>
        /// Used as a character separator when splitting the part after the vstfs prefix.
        /// </summary>
        internal static readonly string URISEPERATOR = "/";

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: EmbeddedResourcesHelper class.
        /// </para>
        /// </summary> 
        public sealed class EmbeddedResourcesHelper
        {
            /// <summary>
            /// A private constructor prevents instances, since the class has only a static member.
            /// </summary>
            private EmbeddedResourcesHelper()
            {
            }

            public static Stream GetEmbeddedResource(Assembly assembly, string resourcePath)
            {
                // The manifest name is "<assembly simple name>.WorkItem.xsl".
                // GetManifestResourceStream returns null when no resource has exactly that name.
                return assembly.GetManifestResourceStream(string.Format(
                    CultureInfo.CurrentCulture, "{0}.{1}", assembly.GetName().Name, resourcePath));
            }
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Translate path to user readable name.
        /// </para>
        /// </summary> 
        private static string TranslatePath(string wiTextValue)
        {
            // Example: "Proj\A\B\C" splits into Proj, A, B, C. Index 3 ("C") is dropped, which
            // gives "\Proj\A\B". Empty segments are skipped, and every kept segment gets a leading
            // backslash, so the result is never ended by a stray separator.
            string[] parts = wiTextValue.Split('\\');
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < parts.Length; i++)
            {
                // The index is counted after splitting, so a value with a leading backslash shifts
                // which segment is dropped.
                if (i != 3) // Skip location of part 3.
                {
                    if (parts[i].Length != 0)
                    {
                        sb.Append("\\");
                        sb.Append(parts[i]);
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Decode uri into an artifact id.
        /// </para>
        /// </summary> 
        private static ArtifactId DecodeUri(string uri)
        {
           string serverName = null;
           string tool = null;
           string artifactType = null;
           string artifactMoniker = null;
            ArtifactId artifactId = null;

            if (!IsUriWellFormed(uri, out serverName, out tool, out artifactType, out artifactMoniker))
            {
                throw new ArgumentException(uri);
            }

            artifactId = new ArtifactId();
            // IsUriWellFormed always returns an empty server name, so this stays empty.
            artifactId.VisualStudioServerNamespace = serverName;
            artifactId.Tool = HttpUtility.UrlDecode(tool);
            artifactId.ArtifactType = HttpUtility.UrlDecode(artifactType);
            artifactId.ToolSpecificId = HttpUtility.UrlDecode(artifactMoniker);
            
            return artifactId;
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Check if uri is well formed.
        /// </para>
        /// <para>
        /// This class deals with only external hyperlinks
        /// whose format looks like:<br/>
        /// vstfs:///WorkItemTracking/FileAttachment/17540?filename=FeasibilityAndCostsModels.zip<br/>
        /// vstfs:///Framework/Library/FileUrl/http%3a%2f%2fwww.site.example%2f<br/>
        /// vstfs:///VersionControl/Changeset/21065<br/>
        /// vstfs:///VersionControl/LatestItemVersion/1344308;$/MyProject/app.cs<br/>
        /// </para>
        /// </summary> 
        private static bool IsUriWellFormed(string artifactUri, out string serverName, out string tool,
            out string artifactType, out string artifactMoniker)
        {
            // Default values.
            serverName = string.Empty;

            tool = null;
            artifactType = null;
            artifactMoniker = null;

            // vstfs:///WorkItemTracking/FileAttachment/17540?filename=FeasibilityAndCostsModels.zip
            if (artifactUri == null) return false;

            string connString = artifactUri.Trim();

            if (!connString.StartsWith(VSTFS, true, CultureInfo.InvariantCulture))
                return false;	//bad string

            connString = connString.Substring(VSTFS.Length, connString.Length - VSTFS.Length);

            char[] separatorType = URISEPERATOR.ToCharArray();

            // WorkItemTracking/FileAttachment/17540?filename=FeasibilityAndCostsModels.zip
            string[] parts = connString.Split(separatorType, 3);

            // The rest must contain at least two slashes. "VersionControl/Changeset" gives two
            // parts and is rejected.
            if (parts.Length != 3) return false;

            // WorkItemTracking
            // FileAttachment
            // 17540?filename=FeasibilityAndCostsModels.zip            
            tool = parts[0];
            if (!IsToolTypeWellFormed(tool)) return false;

            artifactType = parts[1];
            artifactMoniker = parts[2];

            return true;
        }

        /// <summary>  
        /// <para>
        /// WorkItemHtmlGenerator: Check if tool part of &lt;tool&gt;/&lt;arifactType&gt;/&lt;artifactMoniker&gt; is well formed.
        /// </para>
        /// </summary>
        private static bool IsToolTypeWellFormed(string tool)
        {
            // The tool must be non-empty and contain no slash, backslash or dot. After the split
            // above it can never hold a slash.
            if (tool != null)
                return (tool.IndexOf(@"/") < 0)
                    && (tool.IndexOf(@"\") < 0)
                    && (tool.IndexOf(@".") < 0)
                    && (tool.Length != 0);
            return false;
        }
    }


    /// <summary>  
    /// <para>
    /// OfficeTFSConnectorCommon: WIInfo struct, for WI full information.
    /// </para>
    /// </summary> 
    public struct WIInfo
    {
        /// <summary>
        /// The constructor for the WIInfo struct.
        /// </summary>
        public WIInfo(string _name, string _type, Object _value)
        {
            this.name = _name;
            this.type = _type;
            this.value = _value;
        }

        public string name;
        public string type;
        /// <summary>
        /// The value may be any object. DateTime values get special handling when written, and
        /// everything else goes through ToString.
        /// </summary>
        public Object value;
    }


    /// <summary>  
    /// <para>
    /// OfficeTFSConnectorCommon: WIHistoryItem struct, for WI history.
    /// </para>
    /// </summary> 
    public struct WIHistoryItem
    {
        /// <summary>
        /// The constructor for the WIHistoryItem struct.
        /// </summary>
        public WIHistoryItem(string _changedBy, 
            string _addedDate, string _words)
        {
            this.changedBy = _changedBy;
            this.addedDate = _addedDate;
            this.words = _words;
        }

        public string changedBy;
        public string addedDate;
        public string words;
    }

    
    /// <summary>  
    /// <para>
    /// OfficeTFSConnectorCommon: WILink struct, for WI links.
    /// </para>
    /// </summary> 
    public struct WILink
    {
        /// <summary>
        /// The constructor for the WILink struct.
        /// </summary>
        public WILink(WILinkType _wiLinkType,
            string _field, string _value)
        {
            this.wiLinkType = _wiLinkType;
            this.field = _field;
            this.value = _value;
        }

        public WILinkType wiLinkType;
        public string field;
        public string value;
    }


    /// <summary>  
    /// <para>
    /// OfficeTFSConnectorCommon: WIExternalLink struct, for WI links.
    /// </para>
    /// </summary> 
    public struct WIExternalLink
    {
        /// <summary>
        /// The constructor for the WIExternalLink struct.
        /// </summary>
        public WIExternalLink(string _artifactName, string _uri, string _comment)
        {
            this.artifactName = _artifactName;
            this.uri = _uri;
            this.comment = _comment;
        }

        public string artifactName;
        public string uri;
        public string comment;
    }


    /// <summary>  
    /// <para>
    /// OfficeTFSConnectorCommon: WIAttachment struct, for WI attachments.
    /// </para>
    /// </summary> 
    public struct WIAttachment
    {
        /// <summary>
        /// The constructor for the WIAttachment struct.
        /// </summary>
        public WIAttachment(string _id, string _fileName, string _size, string _comment)
        {
            this.id = _id;
            this.fileName = _fileName;
            this.size = _size;
            this.comment = _comment;
        }

        public string id;
        public string fileName;
        /// <summary>
        /// Size is kept as text holding a byte count. It is parsed only when the attachment is
        /// written.
        /// </summary>
        public string size;
        public string comment;
    }


}
