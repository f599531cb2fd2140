using System;
using System.CodeDom.Compiler;
namespace TouchSocket.Core;

/// <summary>
/// 源自动化序列化
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
[GeneratedCode("TouchSocket.SourceGenerator","2.1.10.0")]
internal class GeneratorPackageAttribute : Attribute
{
}
/// <summary>
/// 源自动化序列化的成员
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
[GeneratedCode("TouchSocket.SourceGenerator", "2.1.10.0")]
internal class PackageMemberAttribute : Attribute
{
    /// <summary>
    /// 包行为
    /// </summary>
    public PackageBehavior Behavior { get; set; }

    /// <summary>
    /// 顺序
    /// </summary>
    public int Index { get; set; }

    /// <summary>
    /// 转换器
    /// </summary>
    public Type Converter { get; set; }
}
