// Stand-in for the asset server (AF server) and its client library, namespace OSIsoft.AF: not the real SDK.
// It holds an in-memory asset database read at start from a JSON data file: the file that the environment
// variable AF_DATA_FILE names, else afserver.json beside this assembly.
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using OSIsoft.AF.Asset;
using OSIsoft.AF.UnitsOfMeasure;

namespace OSIsoft.AF
{
    /// <summary>Anything with a name; Owner links it to the object whose collection holds it.</summary>
    public class AFNamedObject
    {
        [JsonProperty]
        public string Name { get; set; }
        internal AFNamedObject Owner;

        internal T Find<T>() where T : AFNamedObject
        {
            return this as T ?? Owner?.Find<T>();
        }
    }

    /// <summary>
    /// A list looked up by name (null when the name is missing). Adding to a list that belongs to an
    /// object links the item to that object and marks its database as changed.
    /// </summary>
    public class AFNamedCollectionList<T> : Collection<T> where T : AFNamedObject, new()
    {
        internal AFNamedObject Owner;

        public T this[string name] => this.FirstOrDefault(item => item.Name == name);

        public T Add(string name)
        {
            T item = new T { Name = name };
            Add(item);
            return item;
        }

        public bool Contains(string name) => this[name] != null;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (Owner == null)
                return;
            item.Owner = Owner;
            if (Owner is AFElement parent && item is AFElement child)
                child.Parents.Add(parent);
            AFDatabase database = Owner.Find<AFDatabase>();
            if (database != null)
                database.IsDirty = true;
        }
    }

    /// <summary>The systems known to this machine: the content of the data file, read anew each time.</summary>
    public class PISystems : AFNamedCollectionList<PISystem>
    {
        public PISystems()
        {
            string file = Environment.GetEnvironmentVariable("AF_DATA_FILE")
                ?? Path.Combine(AppContext.BaseDirectory, "afserver.json");
            JsonConvert.PopulateObject(File.ReadAllText(file), this);
            foreach (PISystem system in this)
                foreach (AFDatabase database in system.Databases)
                    database.CheckIn();
        }
    }

    public class PISystem : AFNamedObject
    {
        public PISystem()
        {
            Databases = new AFDatabases { Owner = this };
        }

        public AFDatabases Databases { get; }
        public UOMDatabase UOMDatabase { get; } = new UOMDatabase();
    }

    public class AFDatabases : AFNamedCollectionList<AFDatabase> { }

    public class AFDatabase : AFNamedObject
    {
        public AFDatabase()
        {
            Elements = new AFElements { Owner = this };
            ElementTemplates = new AFElementTemplates { Owner = this };
            EnumerationSets = new AFEnumerationSets { Owner = this };
            ElementCategories = new AFCategories { Owner = this };
            AttributeCategories = new AFCategories { Owner = this };
        }

        public AFElements Elements { get; }
        public AFElementTemplates ElementTemplates { get; }
        public AFEnumerationSets EnumerationSets { get; }
        public AFCategories ElementCategories { get; }
        public AFCategories AttributeCategories { get; }
        public PISystem PISystem => Find<PISystem>();
        public bool IsDirty { get; internal set; }

        public void CheckIn()
        {
            IsDirty = false;
        }
    }

    public class AFCategory : AFNamedObject { }
    public class AFCategories : AFNamedCollectionList<AFCategory> { }
    public class AFReferenceType : AFNamedObject { }
    public class AFPlugIn : AFNamedObject { }

    /// <summary>A named list of values; Json.NET shows it as its name and its values.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AFEnumerationSet : AFNamedObject, System.Collections.Generic.IEnumerable<AFEnumerationValue>
    {
        [JsonProperty]
        internal Collection<AFEnumerationValue> Values = new Collection<AFEnumerationValue>();

        public System.Collections.Generic.IEnumerator<AFEnumerationValue> GetEnumerator() => Values.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class AFEnumerationValue : AFNamedObject
    {
        public int Value { get; set; }
    }

    public class AFEnumerationSets : AFNamedCollectionList<AFEnumerationSet> { }
}

namespace OSIsoft.AF.UnitsOfMeasure
{
    public class UOMDatabase
    {
        public UOMClasses UOMClasses { get; } = new UOMClasses();
    }

    public class UOMClasses : AFNamedCollectionList<UOMClass> { }

    public class UOMClass : AFNamedObject
    {
        public AFNamedCollectionList<UOM> UOMs { get; } = new AFNamedCollectionList<UOM>();
    }

    public class UOM : AFNamedObject
    {
        public string Abbreviation { get; set; }
    }
}

namespace OSIsoft.AF.PI
{
    /// <summary>A PI Data Archive point an attribute reads from; only its name is held.</summary>
    public class PIPoint : AFNamedObject { }
}
