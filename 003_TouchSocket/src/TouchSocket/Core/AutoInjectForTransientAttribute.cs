using System;
using System.CodeDom.Compiler;
namespace TouchSocket.Core;

/// <summary>
/// 自动注入瞬时
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true)]
[GeneratedCode("TouchSocket.SourceGenerator", "2.1.10.0")]
internal class AutoInjectForTransientAttribute : BaseInjectAttribute
{
}
