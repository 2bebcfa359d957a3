// Stands in for Java's base object, which every Android binding derives from.
namespace Java.Lang
{
    public class Object
    {
    }
}
