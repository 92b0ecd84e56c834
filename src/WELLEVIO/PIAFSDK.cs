/*
 * Connects to one named AF database, kept in a static field that Init sets, and reports its
 * contents as indented JSON strings, echoing much of it to the console. Setup fixes the server and
 * database names, and Init must run before any reader that starts from the static database field.
 * Several readers walk an AF collection, reflect over every public property of each item and build
 * dictionaries of text. In those dictionaries, properties that hold collections become name lists
 * or nested dictionaries. The create methods add a root element, a template and a feeder made from
 * both, each returning early when its item already exists. GetTags reads point data through a
 * separate COM library instead.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using OSIsoft.AF;
using OSIsoft.AF.Analysis;
using OSIsoft.AF.Asset;
using OSIsoft.AF.Modeling;
using OSIsoft.AF.Notification;
using OSIsoft.AF.PI;
using OSIsoft.AF.UnitsOfMeasure;

namespace WELLEVIO
{
    public static class PIAFSDK
    {
        /// <summary>
        /// Static state shared by the whole class.
        /// </summary>
        public static AFElementInfo rootInfo;
        /// <summary>
        /// Null until Init succeeds; readers that begin with database.Elements or database.PISystem
        /// dereference it directly, so Init has to come first.
        /// </summary>
        public static AFDatabase database;

        /// <summary>
        /// Filled with fixed values by Setup and passed by Init to GetDatabase.
        /// </summary>
        public static string AFServer { get; set; }
        public static string DatabaseString { get; set; }

        /// <summary>
        /// The order matters: Setup must fill the names before GetDatabase reads them, and the null
        /// check below turns a failed lookup into an immediate error.
        /// </summary>
        public static void Init()
        {
            Setup();
            database = GetDatabase(AFServer, DatabaseString);
            // GetDatabase yields null when the named system or database is missing; failing here
            // stops later calls from hitting a null database.
            if (database == null)
                throw new NullReferenceException("Database is null");
            Console.WriteLine("PI Settings initialised");
        }

        /// <summary>
        /// Copies one element into the given node, then recurses depth-first into each child,
        /// filling a fresh node and appending it to Children. The caller supplies the root node,
        /// whose lists are non-null because the AFElementInfo constructor creates them. Attribute
        /// values are read once, when this runs, and every name and value is echoed to the console.
        /// </summary>
        public static void PopulateElementInfo(AFElement element, AFElementInfo elementInfo)
        {
            elementInfo.Name = element.Name;
            Console.WriteLine(elementInfo.Name + " :");
            foreach (AFAttribute attribute in element.Attributes)
            {
                AFAttributeInfo attributeInfo = new AFAttributeInfo();
                attributeInfo.Name = attribute.Name;
                attributeInfo.Value = attribute.GetValue();
                elementInfo.Attributes.Add(attributeInfo);
                // The null-conditional call prints an empty value text instead of throwing when
                // Value is null.
                Console.WriteLine(attributeInfo.Name + " : " + attributeInfo.Value?.ToString());
            }
            foreach (AFElement child in element.Elements)
            {
                AFElementInfo childInfo = new AFElementInfo();
                PopulateElementInfo(child, childInfo);
                elementInfo.Children.Add(childInfo);
            }
        }

        /// <summary>
        /// The named database of the named system, or null when either is missing.
        /// </summary>
        public static AFDatabase GetDatabase(string server, string database)
        {
            // PISystems enumerates the systems known to this client; the loop only echoes their
            // names.
            PISystems systems = new PISystems();
            foreach (PISystem system in systems)
            {
                Console.WriteLine(system.Name);
            }
            // The ?. turns a missing system into a null result instead of an exception.
            PISystem namedSystem = systems[server];
            return namedSystem?.Databases[database];
        }

        public static void CreateFeedersRootElement(AFDatabase database)
        {
            if (database == null)
                throw new ArgumentNullException("database");
            Console.WriteLine("Creating the Feeders root Element");
            // Returning early when Feeders already exists keeps repeated runs from adding a
            // duplicate.
            if (database.Elements.Contains("Feeders"))
                return;
            database.Elements.Add("Feeders");
            // CheckIn commits the pending change to the server; until then the new element exists
            // only in this session.
            database.CheckIn();
        }

        public static void CreateElementTemplate(AFDatabase database)
        {
            if (database == null)
                throw new ArgumentNullException("database");
            Console.WriteLine("Creating the element template: FeederTemplate");
            string templateName = "FeederTemplate";
            // An existing template is kept as it is, even if its attribute templates differ from
            // the ones below.
            if (database.ElementTemplates.Contains(templateName))
                return;
            AFElementTemplate template = database.ElementTemplates.Add(templateName);
            AFAttributeTemplate cityTemplate = template.AttributeTemplates.Add("City");
            // City holds text and Power holds an integer, so elements made from the template get
            // typed attributes.
            cityTemplate.Type = typeof(string);
            AFAttributeTemplate powerTemplate = template.AttributeTemplates.Add("Power");
            powerTemplate.Type = typeof(int);
            database.CheckIn();
        }

        public static void CreateFeederElements(AFDatabase database)
        {
            if (database == null)
                throw new ArgumentNullException("database");
            Console.WriteLine("Creating a feeder element under the Feeders Element");
            AFElementTemplate template = database.ElementTemplates["FeederTemplate"];
            AFElement feeders = database.Elements["Feeders"];
            // Both lookups come back null when CreateElementTemplate or CreateFeedersRootElement
            // has not run, and the method then does nothing, so those two must be called first.
            if (template == null || feeders == null)
                return;
            if (feeders.Elements.Contains("Feeder001"))
                return;
            // Creating the element from the template gives it the City and Power attributes, which
            // is why City can be looked up next.
            AFElement feeder = feeders.Elements.Add("Feeder001", template);
            AFAttribute city = feeder.Attributes["City"];
            if (city != null)
                city.SetValue(new AFValue("London"));
            // IsDirty reports pending changes, so the new feeder and its City value are committed
            // only when there is something to save.
            if (database.IsDirty)
                database.CheckIn();
        }

        /// <summary>
        /// Serialises the top-level elements and, through recursion, every element below them.
        /// </summary>
        public static string GetRootElements()
        {
            return ConvertToJson(GetRootElementsInternal(database.Elements));
        }

        /// <summary>
        /// Recurses together with BuildElementDictionary, which calls back here for each element's
        /// Elements, so the nesting of the result follows the element tree. An empty collection
        /// gives an empty list, which serialises as [].
        /// </summary>
        public static object GetRootElementsInternal(AFElements elements)
        {
            if (database == null)
                throw new ArgumentNullException("database");
            List<object> result = new List<object>();
            foreach (AFElement element in elements)
            {
                result.Add(BuildElementDictionary(element));
            }
            return result;
        }

        /// <summary>
        /// Walks every public property of AFElement by reflection, so the keys follow the SDK type
        /// rather than a fixed list. Collection properties are replaced by name lists, or by nested
        /// structures for Elements and Attributes, because their ToString text would not show their
        /// contents. ExtendedProperties is left out, and every other property is stored as its
        /// ToString text or null.
        /// </summary>
        private static Dictionary<string, object> BuildElementDictionary(AFElement element)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            foreach (PropertyInfo property in typeof(AFElement).GetProperties())
            {
                // Every getter is called, including those whose results are replaced below, and an
                // exception from any of them propagates out of the whole call.
                object value = property.GetValue(element);
                string text = value != null ? value.ToString() : null;
                // Example: for Feeders holding only Feeder001, this key gets a one-item list whose
                // dictionary for Feeder001 has its own Elements key set to [].
                if (property.Name == "Elements")
                    properties[property.Name] = GetRootElementsInternal((AFElements)value);
                else if (property.Name == "Attributes")
                    properties[property.Name] = GetAttributes((AFAttributes)value);
                else if (property.Name == "Parents")
                    properties[property.Name] = GetParents((AFNamedCollectionList<AFElement>)value);
                else if (property.Name == "Models")
                    properties[property.Name] = GetModels((AFNamedCollectionList<AFModel>)value);
                else if (property.Name == "Analyses")
                    properties[property.Name] = GetAnalyses((AFAnalyses)value);
                else if (property.Name == "NotificationRules")
                    properties[property.Name] = GetNotificationRules((AFNotificationRules)value);
                else if (property.Name == "Categories")
                    properties[property.Name] = GetCategories((AFCategories)value);
                else if (property.Name == "Ports")
                    properties[property.Name] = GetPorts((AFPorts)value);
                else if (property.Name != "ExtendedProperties")
                    properties[property.Name] = text;
            }
            return properties;
        }

        /// <summary>
        /// This helper and the ones after it reduce an SDK collection to its item names, so ports
        /// named A and B become ["A","B"] and an empty collection becomes [].
        /// </summary>
        private static object GetPorts(AFPorts ports)
        {
            List<object> names = new List<object>();
            foreach (AFPort port in ports)
                names.Add(port.Name);
            return names;
        }

        private static object GetCategories(AFCategories categories)
        {
            List<object> names = new List<object>();
            foreach (AFCategory category in categories)
                names.Add(category.Name);
            return names;
        }

        private static object GetAnalyses(AFAnalyses analyses)
        {
            List<object> names = new List<object>();
            foreach (AFAnalysis analysis in analyses)
                names.Add(analysis.Name);
            return names;
        }

        private static object GetNotificationRules(AFNotificationRules rules)
        {
            List<object> names = new List<object>();
            foreach (AFNotificationRule rule in rules)
                names.Add(rule.Name);
            return names;
        }

        /// <summary>
        /// Keeping only names for parents stops the walk from recursing upward into elements
        /// already being serialised.
        /// </summary>
        private static object GetParents(AFNamedCollectionList<AFElement> parents)
        {
            List<object> names = new List<object>();
            foreach (AFElement parent in parents)
                names.Add(parent.Name);
            return names;
        }

        private static object GetModels(AFNamedCollectionList<AFModel> models)
        {
            List<object> names = new List<object>();
            foreach (AFModel model in models)
                names.Add(model.Name);
            return names;
        }

        /// <summary>
        /// Builds one dictionary per attribute from all public AFAttribute properties. Child
        /// attributes recurse through their own Attributes property, so nested attributes appear at
        /// every depth.
        /// </summary>
        private static object GetAttributes(AFAttributes attributes)
        {
            List<object> result = new List<object>();
            foreach (AFAttribute attribute in attributes)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                foreach (PropertyInfo property in typeof(AFAttribute).GetProperties())
                {
                    object value = property.GetValue(attribute);
                    string text = value != null ? value.ToString() : null;
                    if (property.Name == "Attributes")
                        properties[property.Name] = GetAttributes((AFAttributes)value);
                    else if (property.Name == "PIPoint")
                        properties[property.Name] = text != null ? ((PIPoint)value).Name : text;
                    else
                        properties[property.Name] = text;
                }
                result.Add(properties);
            }
            return result;
        }

        /// <summary>
        /// Applies the same reflection scheme to each element template. The empty Elements branch
        /// assigns nothing, so that key is absent from the output. ParentReferenceTypes and
        /// ChildReferenceTypes share one name-list helper.
        /// </summary>
        public static string GetElementTemplates()
        {
            if (database == null)
                throw new ArgumentNullException("database");
            List<object> result = new List<object>();
            AFElementTemplates templates = database.ElementTemplates;
            foreach (AFElementTemplate template in templates)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                foreach (PropertyInfo property in typeof(AFElementTemplate).GetProperties())
                {
                    object value = property.GetValue(template);
                    string text = value != null ? value.ToString() : null;
                    if (property.Name == "Elements")
                    {
                        // Elements are not serialized
                    }
                    else if (property.Name == "AttributeTemplates")
                        properties[property.Name] = GetAttributeTemplates((AFAttributeTemplates)value);
                    else if (property.Name == "ParentReferenceTypes")
                        properties[property.Name] = GetReferenceTypes((AFNamedCollectionList<AFReferenceType>)value);
                    else if (property.Name == "ChildReferenceTypes")
                        properties[property.Name] = GetReferenceTypes((AFNamedCollectionList<AFReferenceType>)value);
                    else if (property.Name == "AnalysisTemplates")
                        properties[property.Name] = GetAnalysisTemplates((AFAnalysisTemplates)value);
                    else if (property.Name == "NotificationRuleTemplates")
                        properties[property.Name] = GetNotificationRuleTemplates((AFNotificationRuleTemplates)value);
                    else if (property.Name == "Categories")
                        properties[property.Name] = GetCategories((AFCategories)value);
                    else if (property.Name == "Ports")
                        properties[property.Name] = GetPorts((AFPorts)value);
                    else
                        properties[property.Name] = text;
                    // Echoes each property's raw value, whatever was stored in the dictionary for
                    // it.
                    Console.WriteLine(string.Format("{0}:{1}", property.Name, value));
                }
                result.Add(properties);
            }
            return ConvertToJson(result);
        }

        private static object GetNotificationRuleTemplates(AFNotificationRuleTemplates ruleTemplates)
        {
            List<object> names = new List<object>();
            foreach (AFNotificationRuleTemplate ruleTemplate in ruleTemplates)
                names.Add(ruleTemplate.Name);
            return names;
        }

        private static object GetAnalysisTemplates(AFAnalysisTemplates analysisTemplates)
        {
            List<object> names = new List<object>();
            foreach (AFAnalysisTemplate analysisTemplate in analysisTemplates)
                names.Add(analysisTemplate.Name);
            return names;
        }

        private static object GetReferenceTypes(AFNamedCollectionList<AFReferenceType> referenceTypes)
        {
            List<object> names = new List<object>();
            foreach (AFReferenceType referenceType in referenceTypes)
                names.Add(referenceType.Name);
            return names;
        }

        /// <summary>
        /// Private overload chosen by the collection parameter; nested attribute templates recurse
        /// through their own AttributeTemplates property, and categories become name lists.
        /// </summary>
        private static object GetAttributeTemplates(AFAttributeTemplates attrTemplates)
        {
            List<object> result = new List<object>();
            foreach (AFAttributeTemplate attributeTemplate in attrTemplates)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                foreach (PropertyInfo property in typeof(AFAttributeTemplate).GetProperties())
                {
                    object value = property.GetValue(attributeTemplate);
                    string text = value != null ? value.ToString() : null;
                    if (property.Name == "AttributeTemplates")
                        properties[property.Name] = GetAttributeTemplates((AFAttributeTemplates)value);
                    else if (property.Name == "Categories")
                        properties[property.Name] = GetCategories((AFCategories)value);
                    else
                        properties[property.Name] = text;
                    Console.WriteLine(string.Format("{0}:{1}", property.Name, value));
                }
                result.Add(properties);
            }
            return result;
        }

        /// <summary>
        /// Public overload chosen by the string parameter. It returns an empty string, not JSON,
        /// when no template has that name, so callers must handle both forms. Unlike the private
        /// overload, it passes the SDK collection straight to the serializer.
        /// </summary>
        public static string GetAttributeTemplates(string elemTempName)
        {
            if (database == null)
                throw new ArgumentNullException("database");
            Console.WriteLine("Print Attribute Templates for Element Template: {0}", elemTempName);
            AFElementTemplate template = database.ElementTemplates[elemTempName];
            if (template == null)
                return "";
            foreach (AFAttributeTemplate attributeTemplate in template.AttributeTemplates)
            {
                // A template without a data reference prints None instead of dereferencing a null
                // plug-in.
                string plugInName = attributeTemplate.DataReferencePlugIn == null ? "None" : attributeTemplate.DataReferencePlugIn.Name;
                Console.WriteLine("Name: {0}, DRPlugin: {1}", attributeTemplate.Name, plugInName);
            }
            Console.WriteLine();
            return ConvertToJson(template.AttributeTemplates);
        }

        /// <summary>
        /// Takes the system from the database's PISystem, so Init must have run. It looks up the
        /// unit class named Energy and serialises its unit collection directly.
        /// </summary>
        public static string GetEnergyUOMs()
        {
            PISystem system = database.PISystem;
            if (system == null)
                throw new ArgumentNullException("system");
            Console.WriteLine("Print Energy UOMs");
            UOMClass energy = system.UOMDatabase.UOMClasses["Energy"];
            foreach (UOM uom in energy.UOMs)
            {
                Console.WriteLine("UOM: {0}, Abbreviation: {1}", uom.Name, uom.Abbreviation);
            }
            Console.WriteLine();
            return ConvertToJson(energy.UOMs);
        }

        public static string GetEnumerationSets()
        {
            if (database == null)
                throw new ArgumentNullException("database");
            Console.WriteLine("Print Enumeration Sets");
            AFEnumerationSets enumerationSets = database.EnumerationSets;
            foreach (AFEnumerationSet enumerationSet in enumerationSets)
            {
                Console.WriteLine(enumerationSet.Name);
                // Each set enumerates its values, and the console shows one line per value in the
                // form "value - name".
                foreach (AFEnumerationValue enumerationValue in enumerationSet)
                {
                    Console.WriteLine("{0} - {1}", enumerationValue.Value, enumerationValue.Name);
                }
                Console.WriteLine();
            }
            return ConvertToJson(enumerationSets);
        }

        /// <summary>
        /// Element categories and attribute categories are separate collections on the database;
        /// this method reads only ElementCategories and GetAttributeCategories reads the other.
        /// </summary>
        public static string GetElementCategories()
        {
            if (database == null)
                throw new ArgumentNullException("database");
            Console.WriteLine("Print Categories");
            Console.WriteLine("Element Categories");
            foreach (AFCategory category in database.ElementCategories)
            {
                Console.WriteLine(category.Name);
            }
            Console.WriteLine();
            return ConvertToJson(database.ElementCategories);
        }

        public static string GetAttributeCategories()
        {
            if (database == null)
                throw new ArgumentNullException("database");
            Console.WriteLine("Print Categories");
            Console.WriteLine("Attribute Categories");
            foreach (AFCategory category in database.AttributeCategories)
            {
                Console.WriteLine(category.Name);
            }
            Console.WriteLine();
            return ConvertToJson(database.AttributeCategories);
        }

        /// <summary>
        /// Shared JSON step for the readers; Formatting.Indented produces multi-line output with
        /// nested indentation.
        /// </summary>
        public static string ConvertToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.Indented);
        }

        /// <summary>
        /// A lighter form of GetRootElements in which each element keeps only its ID, Name and
        /// Elements keys.
        /// </summary>
        internal static string GetElementsHierarchy()
        {
            return ConvertToJson(GetElementsHierarchyInternal(database.Elements));
        }

        internal static object GetElementsHierarchyInternal(AFElements elements)
        {
            if (database == null)
                throw new ArgumentNullException("database");
            List<object> result = new List<object>();
            foreach (AFElement element in elements)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                foreach (PropertyInfo property in typeof(AFElement).GetProperties())
                {
                    object value = property.GetValue(element);
                    // Values are stored as objects rather than text, so the serializer writes ID
                    // as a GUID string and recursion builds the nested Elements lists.
                    if (property.Name == "Elements")
                        properties[property.Name] = GetElementsHierarchyInternal((AFElements)value);
                    else if (property.Name == "Name")
                        properties[property.Name] = value;
                    else if (property.Name == "ID")
                        properties[property.Name] = value;
                }
                result.Add(properties);
            }
            return result;
        }

        /// <summary>
        /// Depth-first search that returns the full dictionary of the first element whose ID text
        /// equals id, or null when nothing matches at any depth. Matching compares Guid.ToString
        /// text exactly, so id must use the default lowercase hyphenated form. Properties are
        /// checked in reflection order, so if Elements comes before ID, an element's children are
        /// searched before its own ID is compared.
        /// </summary>
        internal static object GetElementByIdInternal(AFElements elements, string id)
        {
            if (database == null)
                throw new ArgumentNullException("database");
            foreach (AFElement element in elements)
            {
                foreach (PropertyInfo property in typeof(AFElement).GetProperties())
                {
                    object value = property.GetValue(element);
                    string text = value != null ? value.ToString() : null;
                    if (property.Name == "ID" && text == id)
                        return GetElementProperties(element);
                    if (property.Name == "Elements")
                    {
                        object found = GetElementByIdInternal((AFElements)value, id);
                        if (found != null)
                            return found;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Wrapping the single dictionary in a list gives the found element the same array shape as
        /// the output of GetRootElements.
        /// </summary>
        private static object GetElementProperties(AFElement element)
        {
            List<object> result = new List<object>();
            result.Add(BuildElementDictionary(element));
            return result;
        }

        public static string GetElementById(string id)
        {
            object element = GetElementByIdInternal(database.Elements, id);
            // A miss returns a fixed JSON error object rather than null, so the caller gets a JSON
            // string either way.
            if (element == null)
                return "{\"error\":\"object not found\"}";
            return ConvertToJson(element);
        }

        /// <summary>
        /// Creates the COM object from a fixed class ID, lists the known servers and opens the one
        /// named OSI. It then turns each point into a dictionary of fixed keys plus one key per
        /// point attribute.
        /// </summary>
        public static string GetTags()
        {
            PISDK.PISDK sdk = (PISDK.PISDK)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("3BCB2DC2-5F66-11D1-BD64-0060B0290178")));
            PISDK.Servers servers = sdk.Servers;
            Console.WriteLine("PI servers list:");
            foreach (PISDK.Server listedServer in servers)
            {
                Console.WriteLine(listedServer.Name);
            }
            PISDK.Server server = sdk.Servers["OSI"];
            server.Open("");
            PISDK.PIPoints points = server.PIPoints;
            List<object> tags = new List<object>();
            foreach (PISDK.PIPoint point in points)
            {
                Dictionary<string, object> tag = new Dictionary<string, object>();
                tag["Name"] = point.Name;
                tag["ParentName"] = point.Parent.Name;
                tag["PathName"] = point.PathName;
                tag["PointClassName"] = point.PointClass.Name;
                tag["PointType"] = point.PointType.ToString();
                tag["ServerName"] = point.Server.Name;
                tag["PointAttributesName"] = point.PointAttributes.Name;
                foreach (PISDK.PointAttribute pointAttribute in point.PointAttributes)
                {
                    // Point attribute names become keys alongside the fixed ones, so an attribute
                    // whose name equals a fixed key replaces that entry.
                    tag[pointAttribute.Name] = pointAttribute.Value;
                }
                tags.Add(tag);
            }
            return ConvertToJson(tags);
        }

        /// <summary>
        /// Init calls this first, so any names assigned to AFServer or DatabaseString beforehand
        /// are overwritten.
        /// </summary>
        public static void Setup()
        {
            AFServer = "OSI";
            DatabaseString = "Database1";
        }
    }
}
