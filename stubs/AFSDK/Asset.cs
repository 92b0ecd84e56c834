// Stand-in for the asset server's client library, namespaces OSIsoft.AF.Asset, .Analysis, .Modeling and
// .Notification: not the real SDK. Elements, attributes and templates of the in-memory database (see AF.cs).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using OSIsoft.AF.Analysis;
using OSIsoft.AF.Modeling;
using OSIsoft.AF.Notification;
using OSIsoft.AF.PI;

namespace OSIsoft.AF.Asset
{
    public class AFElement : AFNamedObject
    {
        public AFElement()
        {
            Elements = new AFElements { Owner = this };
            Attributes = new AFAttributes { Owner = this };
        }

        public Guid ID { get; set; } = Guid.NewGuid();
        public AFElements Elements { get; }
        public AFAttributes Attributes { get; }
        /// <summary>Filled when the element is added under another element.</summary>
        public AFNamedCollectionList<AFElement> Parents { get; } = new AFNamedCollectionList<AFElement>();
        public AFNamedCollectionList<AFModel> Models { get; } = new AFNamedCollectionList<AFModel>();
        public AFAnalyses Analyses { get; } = new AFAnalyses();
        public AFNotificationRules NotificationRules { get; } = new AFNotificationRules();
        public AFCategories Categories { get; } = new AFCategories();
        public AFPorts Ports { get; } = new AFPorts();
        public Dictionary<string, object> ExtendedProperties { get; } = new Dictionary<string, object>();
    }

    public class AFElements : AFNamedCollectionList<AFElement>
    {
        /// <summary>An element made from a template gets an attribute for each attribute template.</summary>
        public AFElement Add(string name, AFElementTemplate template)
        {
            AFElement element = new AFElement { Name = name };
            foreach (AFAttributeTemplate attributeTemplate in template.AttributeTemplates)
                element.Attributes.Add(attributeTemplate.Name);
            Add(element);
            return element;
        }
    }

    public class AFAttribute : AFNamedObject
    {
        [JsonProperty("Value")]
        private object value;

        public AFAttribute()
        {
            Attributes = new AFAttributes { Owner = this };
        }

        public PIPoint PIPoint { get; set; }
        public AFAttributes Attributes { get; }

        public AFValue GetValue()
        {
            return new AFValue(value);
        }

        public void SetValue(AFValue newValue)
        {
            value = newValue.Value;
            AFDatabase database = Find<AFDatabase>();
            if (database != null)
                database.IsDirty = true;
        }
    }

    public class AFAttributes : AFNamedCollectionList<AFAttribute> { }

    public class AFValue
    {
        public AFValue(object value)
        {
            Value = value;
        }

        public object Value { get; }

        public override string ToString() => Value?.ToString();
    }

    public class AFElementTemplate : AFNamedObject
    {
        public AFElementTemplate()
        {
            AttributeTemplates = new AFAttributeTemplates { Owner = this };
        }

        public AFAttributeTemplates AttributeTemplates { get; }
        public AFCategories Categories { get; } = new AFCategories();
    }

    public class AFElementTemplates : AFNamedCollectionList<AFElementTemplate> { }

    public class AFAttributeTemplate : AFNamedObject
    {
        public AFAttributeTemplate()
        {
            AttributeTemplates = new AFAttributeTemplates { Owner = this };
        }

        public Type Type { get; set; }
        public AFPlugIn DataReferencePlugIn { get; set; }
        public AFAttributeTemplates AttributeTemplates { get; }
        public AFCategories Categories { get; } = new AFCategories();
    }

    public class AFAttributeTemplates : AFNamedCollectionList<AFAttributeTemplate> { }

    public class AFPort : AFNamedObject { }
    public class AFPorts : AFNamedCollectionList<AFPort> { }
}

namespace OSIsoft.AF.Analysis
{
    public class AFAnalysis : AFNamedObject { }
    public class AFAnalyses : AFNamedCollectionList<AFAnalysis> { }
    public class AFAnalysisTemplate : AFNamedObject { }
    public class AFAnalysisTemplates : AFNamedCollectionList<AFAnalysisTemplate> { }
}

namespace OSIsoft.AF.Modeling
{
    public class AFModel : AFNamedObject { }
}

namespace OSIsoft.AF.Notification
{
    public class AFNotificationRule : AFNamedObject { }
    public class AFNotificationRules : AFNamedCollectionList<AFNotificationRule> { }
    public class AFNotificationRuleTemplate : AFNamedObject { }
    public class AFNotificationRuleTemplates : AFNamedCollectionList<AFNotificationRuleTemplate> { }
}
