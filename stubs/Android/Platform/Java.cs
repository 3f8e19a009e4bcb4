// Stand-in for Java.Lang.Object (Mono.Android): the base of every Java-side object.
namespace Java.Lang
{
    public partial class Object
    {
    }
}
