// Stand-in for Stimulsoft Reports' data dictionary (variables and databases of a report): keeps
// the variables' values and the databases' connection strings; connects to nothing.
using System.Collections.Generic;
using System.Linq;

namespace Stimulsoft.Report.Dictionary
{
    public class StiDictionary
    {
        public StiVariablesCollection Variables { get; } = new StiVariablesCollection();
        public List<StiDatabase> Databases { get; } = new List<StiDatabase>();
    }

    public class StiVariable
    {
        public StiVariable(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public object Value { get; set; }
    }

    public class StiVariablesCollection : List<StiVariable>
    {
        public StiVariable this[string name] => this.FirstOrDefault(v => v.Name == name);
    }

    public class StiDatabase
    {
        public string Name { get; set; }
    }

    public class StiSqlDatabase : StiDatabase
    {
        public StiSqlDatabase(string name, string connectionString)
        {
            Name = name;
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }
    }
}
