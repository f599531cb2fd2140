using System;
using System.CodeDom.Compiler;
namespace TouchSocket.Core;

/// <summary>
/// 源生成容器
/// </summary>
[GeneratedCode("TouchSocket.SourceGenerator","2.1.10.0")]
internal class GeneratorContainerAttribute : Attribute
{
}
