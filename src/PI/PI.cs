/*
 * Declares two minimal classes, a server and a database, that each carry only a Name given to the
 * constructor.
 */
using OSIsoft.AF;
using OSIsoft.AF.PI;
using OSIsoft.AF.Asset;
using OSIsoft.AF.UnitsOfMeasure;

namespace PI
{
    public class PIServer
    {
        public string Name { get; set; }

        public PIServer(string name)
        {
            Name = name;
        }
    }

    public class PIDatabase
    {
        public string Name { get; set; }

        public PIDatabase(string name)
        {
            Name = name;
        }
    }
}
