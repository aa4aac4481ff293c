// Stand-in for Full Inspector (an editor asset): the base classes the scripts derive from and the inspector
// attributes they carry. Nothing is drawn; the serialized values are the fields themselves.
using System;
using UnityEngine;

namespace FullInspector
{
    public abstract class BaseSerializer { }
    public sealed class FullSerializerSerializer : BaseSerializer { }

    public class BaseObject { }

    public class BaseScriptableObject<TSerializer> : ScriptableObject where TSerializer : BaseSerializer { }

    public class BaseBehavior<TSerializer> : MonoBehaviour where TSerializer : BaseSerializer
    {
        /// <summary>
        /// Awake does nothing in this stub. Full Inspector's own base Awake restores the object's
        /// state from its serialized data, so a subclass calling base.Awake gets no such restore
        /// here.
        /// </summary>
        protected virtual void Awake() { }
    }

    public class BaseBehavior : BaseBehavior<FullSerializerSerializer> { }

    public enum CommentType { None, Info, Warning, Error }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorHidePrimaryAttribute : Attribute { }
    /// <summary>
    /// These attribute constructors drop their arguments. Full Inspector's attributes keep them in
    /// public fields, such as the range attribute's Min and Max, for its inspector to read.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorKeyWidthAttribute : Attribute { public InspectorKeyWidthAttribute(float widthPercentage) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorMarginAttribute : Attribute { public InspectorMarginAttribute(int margin) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorOrderAttribute : Attribute { public InspectorOrderAttribute(double order) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)] public sealed class InspectorCategoryAttribute : Attribute { public InspectorCategoryAttribute(string category) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorHeaderAttribute : Attribute { public InspectorHeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class ShowInInspectorAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorDividerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorTooltipAttribute : Attribute { public InspectorTooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorShowIfAttribute : Attribute { public InspectorShowIfAttribute(string conditionalMemberName) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorCommentAttribute : Attribute
    {
        public InspectorCommentAttribute(string comment) { }
        public InspectorCommentAttribute(CommentType type, string comment) { }
    }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorNameAttribute : Attribute { public InspectorNameAttribute(string displayName) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorRangeAttribute : Attribute { public InspectorRangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class InspectorIndentAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class NotSerializedAttribute : Attribute { }
}
