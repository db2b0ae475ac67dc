// Stand-in for Unity's inspector and component attributes; they only mark code here.
using System;

namespace UnityEngine {
  public abstract class PropertyAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }

  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }

  [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
  public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }

  /// <summary>
  /// The stub discards min and max, while Unity keeps them on the attribute as public min and max
  /// fields.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field)]
  public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

  [AttributeUsage(AttributeTargets.Field)]
  public class TextAreaAttribute : PropertyAttribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public class HideInInspector : Attribute { }

  [AttributeUsage(AttributeTargets.Class)]
  public class ExecuteInEditMode : Attribute { }

  [AttributeUsage(AttributeTargets.Class)]
  public class ImageEffectAllowedInSceneView : Attribute { }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }

  [AttributeUsage(AttributeTargets.Class)]
  public class CreateAssetMenuAttribute : Attribute {
    public string fileName { get; set; }
    public string menuName { get; set; }
  }
}
