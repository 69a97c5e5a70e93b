// Stand-in for the Unity engine: the class tree of the object model. Each type's members live in
// the file named after it; the types are partial so that each file adds its own part.
namespace UnityEngine
{
    public partial class Object { }
    public partial class Component : Object { }
    public partial class Behaviour : Component { }
    public partial class MonoBehaviour : Behaviour { }
    public sealed partial class GameObject : Object { }
    public partial class Transform : Component { }
    public sealed partial class RectTransform : Transform { }
}
