using System;
using System.CodeDom.Compiler;
namespace TouchSocket.Core;

/// <summary>
/// 单例注入
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
[GeneratedCode("TouchSocket.SourceGenerator","2.1.10.0")]
internal class AddSingletonInjectAttribute : BaseInjectAttribute
{
    /// <summary>
    /// 单例注入
    /// </summary>
    public AddSingletonInjectAttribute(Type fromType, Type toType, string key)
    {
        this.FromType = fromType;
        this.ToType = toType;
        this.Key = key;
    }

    /// <summary>
    /// 单例注入
    /// </summary>
    public AddSingletonInjectAttribute(Type type) : this(type, type, null)
    {
    }

    /// <summary>
    /// 单例注入
    /// </summary>
    public AddSingletonInjectAttribute(Type fromType, Type toType) : this(fromType, toType, null)
    {
    }
}
