using System;
using System.CodeDom.Compiler;
namespace TouchSocket.Core;

/// <summary>
/// 瞬时注入
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
[GeneratedCode("TouchSocket.SourceGenerator","2.1.10.0")]
internal class AddTransientInjectAttribute : BaseInjectAttribute
{
    /// <summary>
    /// 瞬时注入
    /// </summary>
    public AddTransientInjectAttribute(Type fromType, Type toType, string key)
    {
        this.FromType = fromType;
        this.ToType = toType;
        this.Key = key;
    }

    /// <summary>
    /// 瞬时注入
    /// </summary>
    public AddTransientInjectAttribute(Type type) : this(type, type, null)
    {
    }

    /// <summary>
    /// 瞬时注入
    /// </summary>
    public AddTransientInjectAttribute(Type fromType, Type toType) : this(fromType, toType, null)
    {
    }
}
