using System;
using System.CodeDom.Compiler;
namespace TouchSocket.Core;
/// <summary>
/// 生成的插件。
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
[GeneratedCode("TouchSocket.SourceGenerator", "2.1.10.0")]
internal class GeneratorPluginAttribute : Attribute
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public GeneratorPluginAttribute(Type pluginType)
    {
        this.PluginType = pluginType;
    }

    /// <summary>
    /// 插件类型
    /// </summary>
    public Type PluginType { get; }
}
