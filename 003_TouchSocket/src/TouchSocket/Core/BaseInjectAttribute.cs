using System;
using System.CodeDom.Compiler;
namespace TouchSocket.Core;

/// <summary>
/// 自动注入基类
/// </summary>
[GeneratedCode("TouchSocket.SourceGenerator", "2.1.10.0")]
internal class BaseInjectAttribute : Attribute
{
    /// <summary>
    /// 源
    /// </summary>
    public Type FromType { get; set; }

    /// <summary>
    /// 目标
    /// </summary>
    public Type ToType { get; set; }

    /// <summary>
    /// Key
    /// </summary>
    public string Key { get; set; }

}
