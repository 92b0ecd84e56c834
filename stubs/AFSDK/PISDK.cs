// Stand-in for the COM library PISDK (the PI Data Archive's older client): declarations only, so that
// PIAFSDK.GetTags compiles. COM activation does not exist on Linux, so nothing implements them here.
using System.Collections;

namespace PISDK
{
    public interface PISDK
    {
        Servers Servers { get; }
    }

    public interface Servers : IEnumerable
    {
        Server this[string name] { get; }
    }

    public interface Server
    {
        string Name { get; }
        PIPoints PIPoints { get; }
        void Open(string connectString);
    }

    public interface PIPoints : IEnumerable { }

    public interface PIPoint
    {
        string Name { get; }
        Server Parent { get; }
        string PathName { get; }
        PointClass PointClass { get; }
        PointTypeConstants PointType { get; }
        Server Server { get; }
        PointAttributes PointAttributes { get; }
    }

    public interface PointClass
    {
        string Name { get; }
    }

    public enum PointTypeConstants { }

    public interface PointAttributes : IEnumerable
    {
        string Name { get; }
    }

    public interface PointAttribute
    {
        string Name { get; }
        object Value { get; }
    }
}
