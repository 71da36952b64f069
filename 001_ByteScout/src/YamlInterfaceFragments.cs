using System;


#pragma warning disable 1591

internal interface IValueFormatter
{
    string FormatValue(object value);
}

internal interface INodeEmitter
{
    void EmitNode(StreamNode node, IEventSink sink);
    void EmitNode(DocumentNode node, IEventSink sink);
    void EmitNode(ScalarNode node, IEventSink sink);
    void EmitNode(SequenceNode node, IEventSink sink);
    void EmitNode(MappingNode node, IEventSink sink);
    void EmitNode(AliasNode node, IEventSink sink);
}

internal interface IStringTransform
{
    string Transform(string value);
}

internal interface IObjectResolver
{
    bool TryResolve(IEventReader reader, System.Type expectedType, BinaryMapper<IEventReader, System.Type, object> nestedResolver, out object value);
}

internal interface ITypeNameResolver
{
    bool TryResolveType(ResolutionContext context, ref System.Type currentType);
}

internal interface IScalarDescriptor
{
    object Value {
        get;
    }

    System.Type StaticType {
        get;
    }

    System.Type ActualType {
        get;
    }

    YamlDotNet.Core.ScalarStyle Style {
        get;
    }
}

internal interface IObjectFactory
{
    object Create(System.Type type);
}

internal interface IGenericEmitter
{
    void Emit<TContext>(IScalarDescriptor value, IEventWriter<TContext> writer, TContext context);
}

internal interface IEventWriter<TContext>
{
    bool CanWrite(IScalarDescriptor value, TContext context);

    bool CanConvert(IScalarDescriptor key, IScalarDescriptor value, TContext context);

    bool CanConvert(IMemberDescriptor key, IScalarDescriptor value, TContext context);

    void WriteScalar(IScalarDescriptor value, TContext context);

    void WriteMapping(IScalarDescriptor value, System.Type keyType, System.Type valueType, TContext context);

    void WriteSequence(IScalarDescriptor value, TContext context);

    void WriteTyped(IScalarDescriptor value, System.Type type, TContext context);

    void WriteValue(IScalarDescriptor value, TContext context);
}

internal interface IMemberDescriptor
{
    string Name {
        get;
    }

    bool IsReadOnly {
        get;
    }

    System.Type DeclaringType {
        get;
    }

    System.Type MemberType {
        get;
        set;
    }

    int Order {
        get;
        set;
    }

    YamlDotNet.Core.ScalarStyle Style {
        get;
        set;
    }

    TAttribute GetAttribute<TAttribute>() where TAttribute : System.Attribute;

    IScalarDescriptor GetScalar(object target);

    void SetValue(object target, object value);
}

internal interface ICollectionBuilder<TBase>
{
    void AddItem<TItem>() where TItem : TBase;

    void AddRange<TItem>() where TItem : TBase;

    void InsertItem<TItem>() where TItem : TBase;

    void Clear();

    void Complete();
}

internal interface ICollectionFinalizer<TBase>
{
    void Finish<TItem>() where TItem : TBase;
}

internal interface IDescriptorProvider
{
    System.Collections.Generic.IEnumerable<IMemberDescriptor> FindDescriptors(System.Type type, object container);

    IMemberDescriptor FindDescriptor(System.Type type, object container, string name, bool ignoreUnmatched);
}

internal interface ITypeResolver
{
    System.Type ResolveType(System.Type staticType, object actualValue);
}

internal interface INodeConstructor
{
    object Construct(IEventReader reader, System.Type expectedType, NodeContext context, INodeConstructor rootConstructor);
}

internal interface IValueChangeNotifier
{
    event System.Action<object> ValueChanged;
}

internal interface IValueWriter
{
    void WriteValue(IEventSink sink, object value, System.Type type);
}

internal delegate object TypeActivator(System.Type type);

/// <summary>
/// The type defaults to null when omitted.
/// </summary>
internal delegate void ValueSetter(object value, System.Type type = null);

[System.Obsolete("Please use IYamlConvertible instead")]
internal interface ILegacyConvertible
{
    void ReadLegacy(IEventReader reader);

    void WriteLegacy(IEventSink sink);
}

internal interface IYamlTypeConverter
{
    bool Accepts(System.Type type);

    object ReadYaml(IEventReader reader, System.Type type);

    void WriteYaml(IEventSink sink, object value, System.Type type);
}

[System.Flags]
internal enum ConversionFlags : int
{
    None = 0,
    FirstFlag = 1,
    SecondFlag = 2,
    ThirdFlag = 4,
    FourthFlag = 8,
    FifthFlag = 16,
}

internal interface IInitializable
{
    void Initialize();
}

internal interface IYamlNodeVisitor
{
    void Visit(YamlDotNet.RepresentationModel.YamlStream stream);
    void Visit(YamlDotNet.RepresentationModel.YamlDocument document);
    void Visit(YamlDotNet.RepresentationModel.YamlScalarNode scalar);
    void Visit(YamlDotNet.RepresentationModel.YamlSequenceNode sequence);
    void Visit(YamlDotNet.RepresentationModel.YamlMappingNode mapping);
}

internal enum Category2 : int
{
    Kind00 = 0,
    Kind01 = 1,
    Kind02 = 2,
    Kind03 = 3,
    Kind04 = 4,
    Kind05 = 5,
    Kind06 = 6,
    Kind07 = 7,
    Kind08 = 8,
    Kind09 = 9,
    Kind10 = 10,
    Kind11 = 11,
    Kind12 = 12,
    Kind13 = 13,
    Kind14 = 14,
    Kind15 = 15,
    Kind16 = 16,
    Kind17 = 17,
}

internal interface IEventSink
{
    void Handle(ParsingEvent parsingEvent);
}

internal interface IEventReader
{
    ParsingEvent Current {
        get;
    }

    bool MoveNext();
}

internal enum Variant : int
{
    Variant00 = 0,
    Variant01 = 1,
    Variant02 = 2,
    Variant03 = 3,
    Variant04 = 4,
    Variant05 = 5,
    Variant06 = 6,
    Variant07 = 7,
    Variant08 = 8,
    Variant09 = 9,
    Variant10 = 10,
    Variant11 = 11,
    Variant12 = 12,
    Variant13 = 13,
    Variant14 = 14,
    Variant15 = 15,
    Variant16 = 16,
    Variant17 = 17,
    Variant18 = 18,
    Variant19 = 19,
    Variant20 = 20,
    Variant21 = 21,
    Variant22 = 22,
    Variant23 = 23,
}

internal enum Phase3 : int
{
    Phase00 = 0,
    Phase01 = 1,
    Phase02 = 2,
    Phase03 = 3,
    Phase04 = 4,
    Phase05 = 5,
    Phase06 = 6,
    Phase07 = 7,
    Phase08 = 8,
    Phase09 = 9,
    Phase10 = 10,
    Phase11 = 11,
}

internal interface IEventDispatcher
{
    void Dispatch(DocumentStartEvent e);
    void Dispatch(ScalarEvent e);
    void Dispatch(SequenceStartEvent e);
    void Dispatch(AliasEvent e);
    void Dispatch(StreamStartEvent e);
    void Dispatch(SequenceEndEvent e);
    void Dispatch(MappingStartEvent e);
    void Dispatch(MappingEndEvent e);
    void Dispatch(DocumentEndEvent e);
    void Dispatch(StreamEndEvent e);
    void Dispatch(CommentEvent e);
}

