/*
 * Shared LitJson helper types: a condition enum, delegates for custom exporters, importers and
 * wrapper factories, and member metadata recording the member, whether it is a field, and its
 * type.
 */
using System;
using System.Reflection;

namespace LitJson
{

    internal enum Condition
    {
        InArray,

        InObject,

        NotAProperty,

        Property,

        Value
    }

    internal delegate void ExporterFunc(object obj, JsonWriter writer);

    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    internal delegate object ImporterFunc(object input);

    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    public delegate IJsonWrapper WrapperFactory();

    internal struct PropertyMetadata
    {
        public MemberInfo Info;

        public bool IsField;

        public Type Type;
    }

}
