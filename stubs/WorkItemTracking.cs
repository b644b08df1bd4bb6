// Stand-in for the Team Foundation work item tracking client and the server's store behind it:
// work items, stored queries and field definitions come from the data file, and a save stays
// in the store for later queries.
namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;

    public delegate void WorkItemFieldChangeEventHandler(object sender, WorkItemEventArgs e);

    public class WorkItemEventArgs : EventArgs
    {
    }

    public class FieldDefinition
    {
        public string ReferenceName { get; internal set; }
        public string Name { get; internal set; }
        internal bool Required { get; set; }
    }

    public class StoredQuery
    {
        public string QueryText { get; internal set; }
    }

    public class Project
    {
        public string Name { get; internal set; }
        public Dictionary<Guid, StoredQuery> StoredQueries { get; internal set; }
    }

    public class WorkItemCollection : ReadOnlyCollection<WorkItem>
    {
        internal WorkItemCollection(IList<WorkItem> items) : base(items)
        {
        }
    }

    /// <summary>
    /// One server's work items: each a set of field values keyed by reference name.
    /// </summary>
    public class WorkItemStore
    {
        private readonly List<Dictionary<string, object>> _records = new List<Dictionary<string, object>>();

        internal WorkItemStore(XElement server)
        {
            FieldDefinitions = server.Elements("FieldDefinition").Select(field => new FieldDefinition
            {
                ReferenceName = (string)field.Attribute("referenceName"),
                Name = (string)field.Attribute("name"),
                Required = (bool?)field.Attribute("required") == true
            }).ToList();

            Projects = new Dictionary<string, Project>(StringComparer.OrdinalIgnoreCase);
            foreach (XElement project in server.Elements("Project"))
            {
                string name = (string)project.Attribute("name");
                Projects[name] = new Project
                {
                    Name = name,
                    StoredQueries = project.Elements("StoredQuery").ToDictionary(
                        query => (Guid)query.Attribute("guid"), query => new StoredQuery { QueryText = query.Value })
                };
                foreach (XElement workItem in project.Elements("WorkItem"))
                {
                    Dictionary<string, object> record = workItem.Elements("Field").ToDictionary(
                        field => (string)field.Attribute("referenceName"), field => (object)field.Value);
                    record["System.TeamProject"] = name;
                    _records.Add(record);
                }
            }
        }

        public List<FieldDefinition> FieldDefinitions { get; private set; }

        public Dictionary<string, Project> Projects { get; private set; }

        /// <summary>
        /// Runs a WIQL query whose WHERE clause holds terms "[Ref.Name] = 'text'" or
        /// "[Ref.Name] = @name" (the value taken from <paramref name="context"/>) joined by AND.
        /// </summary>
        public WorkItemCollection Query(string wiql, IDictionary context)
        {
            List<KeyValuePair<string, string>> terms = new List<KeyValuePair<string, string>>();
            Match where = Regex.Match(wiql, @"\bWHERE\b(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (where.Success)
            {
                // Only terms joined by AND are read, each an equality on one field. The real WIQL
                // engine also takes OR, other operators and clauses such as ORDER BY, which here
                // either fail the term match with ArgumentException or end up inside the last
                // term.
                foreach (string term in Regex.Split(where.Groups[1].Value.Trim(), @"\s+AND\s+", RegexOptions.IgnoreCase))
                {
                    Match match = Regex.Match(term, @"^\[(.+?)\]\s*=\s*(?:'(.*)'|@(\w+))$");
                    if (!match.Success || (match.Groups[3].Success && !context.Contains(match.Groups[3].Value)))
                        throw new ArgumentException("The query term is not supported: " + term, "wiql");
                    string value = match.Groups[2].Success ? match.Groups[2].Value : Convert.ToString(context[match.Groups[3].Value]);
                    terms.Add(new KeyValuePair<string, string>(match.Groups[1].Value, value));
                }
            }

            List<WorkItem> items = new List<WorkItem>();
            foreach (Dictionary<string, object> record in _records)
            {
                if (terms.All(term => record.ContainsKey(term.Key)
                    && string.Equals(Convert.ToString(record[term.Key]), term.Value, StringComparison.OrdinalIgnoreCase)))
                    items.Add(new WorkItem(this, record));
            }
            return new WorkItemCollection(items);
        }
    }

    public class FieldCollection : KeyedCollection<string, Field>
    {
        protected override string GetKeyForItem(Field item)
        {
            return item.ReferenceName;
        }
    }

    public class Field
    {
        private readonly WorkItem _workItem;
        private readonly FieldDefinition _definition;
        private object _value;

        internal Field(WorkItem workItem, FieldDefinition definition, object value)
        {
            _workItem = workItem;
            _definition = definition;
            _value = value;
        }

        public string Name
        {
            get { return _definition.Name; }
        }

        public string ReferenceName
        {
            get { return _definition.ReferenceName; }
        }

        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                _workItem.OnFieldChanged();
            }
        }

        /// <summary>
        /// False when the field is required and its value is empty.
        /// </summary>
        public bool IsValid
        {
            // Only the required-and-empty rule is checked here, while the real Field also turns
            // invalid for other reasons, such as a value outside its allowed list.
            get { return !_definition.Required || !string.IsNullOrEmpty(Convert.ToString(_value)); }
        }
    }

    public class WorkItem
    {
        private readonly Dictionary<string, object> _record;
        private readonly FieldCollection _fields = new FieldCollection();
        private bool _isDirty;

        public event WorkItemFieldChangeEventHandler FieldChanged;

        internal WorkItem(WorkItemStore store, Dictionary<string, object> record)
        {
            _record = record;
            foreach (FieldDefinition definition in store.FieldDefinitions)
            {
                object value;
                record.TryGetValue(definition.ReferenceName, out value);
                _fields.Add(new Field(this, definition, value));
            }
        }

        public int Id
        {
            get { return Convert.ToInt32(_fields["System.Id"].Value); }
        }

        public string Title
        {
            get { return Convert.ToString(_fields["System.Title"].Value); }
        }

        public FieldCollection Fields
        {
            get { return _fields; }
        }

        public bool IsDirty
        {
            get { return _isDirty; }
        }

        /// <summary>
        /// Writes the field values into the store, so a later query returns them.
        /// </summary>
        public void Save()
        {
            // Writes the values into the record with no validity check, unlike the real client,
            // whose Save throws a ValidationException while any field is invalid.
            foreach (Field field in _fields)
                _record[field.ReferenceName] = field.Value;
            _isDirty = false;
        }

        internal void OnFieldChanged()
        {
            _isDirty = true;
            if (FieldChanged != null)
                FieldChanged(this, new WorkItemEventArgs());
        }
    }
}
