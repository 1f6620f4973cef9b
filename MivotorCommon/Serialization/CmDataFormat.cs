/*
 * Turns object graphs into XML elements and back. A shared context carries known types, keyed by
 * contract name, through one whole write or read. Writing gives each value one of four forms: a
 * null marker, a value attribute for plain types, member elements for contract or ICmSerializable
 * types (plus any kept unknown elements), or Item children for sequences. Reading mirrors this: it
 * resolves the concrete type from the type attribute against the declared type and known types,
 * fills an existing object or list in place when it can, and enforces required members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;

namespace Mivotor.Common.Serialization
{
    /// <summary>What a writer or reader and all the objects nested in it share.</summary>
    internal sealed class CmSerializationContext
    {
        public readonly CmSerializationConditions Conditions = new CmSerializationConditions();
        public readonly Dictionary<string, Type> KnownTypes = new Dictionary<string, Type>();

        public void AddKnownType(Type type)
        {
            // Keyed by contract name, so a later type with the same contract name replaces the
            // earlier one.
            KnownTypes[CmDataFormat.ContractName(type)] = type;
        }
    }

    /// <summary>
    /// The CmData format: each member is an element named after it. A plain value is held in a
    /// <c>value</c> attribute, null as <c>null="true"</c>, a list as <c>Item</c> children, an object as
    /// its members' elements with a <c>type</c> attribute (its contract name) where it is not of the
    /// member's declared type.
    /// </summary>
    internal static class CmDataFormat
    {
        public const string RootName = "CmData";
        private const string ValueAttribute = "value";
        private const string NullAttribute = "null";
        private const string TypeAttribute = "type";
        private const string ItemName = "Item";

        public static string ContractName(Type type)
        {
            var contract = type.GetCustomAttribute<CmDataContractAttribute>(false);
            return contract != null && !String.IsNullOrEmpty(contract.ContractName) ? contract.ContractName : type.Name;
        }

        /// <summary>
        /// The member name becomes the XML element name, so it must be a valid XML name; the new
        /// element is appended to parent.
        /// </summary>
        public static XmlElement Write(XmlElement parent, string name, object value, Type declaredType, CmSerializationContext context)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            parent.AppendChild(element);
            WriteInto(element, value, declaredType, context);
            return element;
        }

        /// <summary>Writes a value into an element already made. A contract that is also <see cref="ICmSerializable"/> gets its members and then what its WriteTo writes.</summary>
        public static void WriteInto(XmlElement element, object value, Type declaredType, CmSerializationContext context)
        {
            string name = element.Name;
            // Null is written without a type attribute, so reading it back never needs the
            // declared type.
            if (value == null)
            {
                element.SetAttribute(NullAttribute, "true");
                return;
            }

            Type type = value.GetType();
            // The test uses the runtime type, so a value held in an object or interface member is
            // judged by what it actually is.
            if (IsPlainValue(type))
            {
                element.SetAttribute(ValueAttribute, FormatValue(value));
            }
            else if (IsContract(type) || value is ICmSerializable)
            {
                // A type attribute is written only when the runtime type differs from the declared
                // one, e.g. a member declared as a base class that holds a subclass.
                WriteTypeName(element, type, declaredType);
                if (IsContract(type))
                {
                    // Members come from the runtime type, the most derived class first, then each
                    // base in turn.
                    foreach (var member in Members(type))
                    {
                        Write(element, member.Name, member.GetValue(value), member.Type, context);
                    }
                }
                (value as ICmSerializable)?.WriteTo(new CmDataTarget(element, context));
                // Kept elements are appended after the members and the WriteTo output, skipping
                // any name already present. Elements this type does not know are thus written back
                // as they were read.
                var extension = (value as ICmExtensibleDataObject)?.ExtensionData;
                if (extension != null)
                {
                    foreach (XmlElement unknown in extension.Members)
                    {
                        if (Child(element, unknown.Name) == null)
                            element.AppendChild(element.OwnerDocument.ImportNode(unknown, true));
                    }
                }
            }
            else if (value is IEnumerable items)
            {
                // The item type decides whether each Item gets a type attribute; a non-generic
                // sequence uses object.
                Type itemType = ItemType(type);
                foreach (object item in items)
                {
                    Write(element, ItemName, item, itemType, context);
                }
            }
            else
            {
                // Anything else, such as a class with neither the contract attribute nor
                // ICmSerializable, fails, and the message names the member's element.
                throw new SerializationException(String.Format(CultureInfo.InvariantCulture,
                    "Member '{0}': type {1} is not serializable as CmData", name, type.FullName));
            }
        }

        private static void WriteTypeName(XmlElement element, Type type, Type declaredType)
        {
            if (type != declaredType)
            {
                element.SetAttribute(TypeAttribute, ContractName(type));
            }
        }

        public static bool IsNull(XmlElement element)
        {
            return element.GetAttribute(NullAttribute) == "true";
        }

        /// <summary>Reads an element as <paramref name="type"/>, filling <paramref name="existing"/> in place where it is an object or list.</summary>
        public static object Read(XmlElement element, Type type, object existing, CmSerializationContext context)
        {
            if (IsNull(element))
            {
                return null;
            }
            // Nullable<T> is read as its underlying type: an int? element holding value="5"
            // returns a boxed 5.
            Type plain = Nullable.GetUnderlyingType(type) ?? type;
            if (IsPlainValue(plain))
            {
                return ParseValue(element.GetAttribute(ValueAttribute), plain, element.Name);
            }

            // The declared type's known types are registered before the type attribute is
            // resolved, because a subclass name can only be found through them. Those of the
            // resolved type are added afterwards for its nested members.
            AddContractKnownTypes(type, context);
            Type actual = ResolveType(element, type, context);
            if (typeof(ICmSerializable).IsAssignableFrom(actual) || IsContract(actual))
            {
                AddContractKnownTypes(actual, context);
                // An existing object is reused only when its runtime type matches exactly.
                // Otherwise a new instance replaces it, and members missing from the XML keep that
                // instance's defaults.
                object instance = existing != null && existing.GetType() == actual ? existing : Create(actual);
                if (IsContract(actual))
                {
                    // Contract members are filled before ReadFrom runs, so ReadFrom sees them
                    // already set.
                    ReadMembers(element, instance, context);
                }
                (instance as ICmSerializable)?.ReadFrom(new CmDataSource(element, context));
                return instance;
            }
            // Sequences are tested after contracts, so a contract type that is also enumerable is
            // read by its members.
            if (typeof(IEnumerable).IsAssignableFrom(actual))
            {
                return ReadList(element, actual, existing, context);
            }
            throw new SerializationException(String.Format(CultureInfo.InvariantCulture,
                "Member '{0}': type {1} is not serializable as CmData", element.Name, actual.FullName));
        }

        /// <summary>Registers the types named by the <see cref="CmDataContractAttribute.KnownTypes"/> method of the type or its base classes.</summary>
        private static void AddContractKnownTypes(Type type, CmSerializationContext context)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                // Only the attribute declared on each class itself is read, but the loop climbs
                // the bases, so every contract ancestor's known types count.
                var contract = t.GetCustomAttribute<CmDataContractAttribute>(false);
                if (contract == null || String.IsNullOrEmpty(contract.KnownTypes))
                    continue;
                // The method must be static and take no parameters, and may be private. A missing
                // method, or a result that is not IEnumerable<Type>, adds nothing.
                MethodInfo method = t.GetMethod(contract.KnownTypes, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method != null && method.Invoke(null, null) is IEnumerable<Type> known)
                {
                    foreach (Type knownType in known)
                        context.AddKnownType(knownType);
                }
            }
        }

        private static Type ResolveType(XmlElement element, Type declaredType, CmSerializationContext context)
        {
            string typeName = element.GetAttribute(TypeAttribute);
            // No type attribute, or the declared type's own contract name, means the declared
            // type.
            if (String.IsNullOrEmpty(typeName) || typeName == ContractName(declaredType))
            {
                return declaredType;
            }
            Type known;
            // A known type is used only if it can be assigned to the declared type, so the result
            // always fits the member.
            if (context.KnownTypes.TryGetValue(typeName, out known) && declaredType.IsAssignableFrom(known))
            {
                return known;
            }
            throw new SerializationException(String.Format(CultureInfo.InvariantCulture,
                "Member '{0}': type '{1}' is neither {2} nor a known type", element.Name, typeName, declaredType.Name));
        }

        private static void ReadMembers(XmlElement element, object instance, CmSerializationContext context)
        {
            // Listed once because it is walked twice: to read the members, then to pick out
            // unknown elements.
            var members = Members(instance.GetType()).ToList();
            foreach (var member in members)
            {
                // Child takes the first element of that name; later duplicates are ignored.
                XmlElement child = Child(element, member.Name);
                if (child == null)
                {
                    // IsRequired defaults to true in the attribute, so a member is optional only
                    // when it sets IsRequired = false.
                    if (member.IsRequired)
                    {
                        throw MissingMember(member.Name);
                    }
                    continue;
                }
                object current = member.GetValue(instance);
                object read = Read(child, member.Type, current, context);
                // Set only when the read returned a different object. Objects and lists filled in
                // place need no setter, so get-only collection properties still read correctly.
                if (!ReferenceEquals(read, current))
                {
                    member.SetValue(instance, read);
                }
            }

            if (instance is ICmExtensibleDataObject extensible)
            {
                // Unknown means not matching a member element name. Elements that ReadFrom
                // consumed still count as unknown and go into the extension data; on writing, the
                // name check skips those that WriteTo has already written.
                var unknown = element.ChildNodes.OfType<XmlElement>().Where(e => members.All(m => m.Name != e.Name)).ToList();
                // ExtensionData is replaced only when unknown elements exist; otherwise whatever
                // the object held stays.
                if (unknown.Count > 0)
                {
                    var extension = new CmExtensionDataObject();
                    extension.Members.AddRange(unknown.Select(e => (XmlElement)e.CloneNode(true)));
                    extensible.ExtensionData = extension;
                }
            }
        }

        private static object ReadList(XmlElement element, Type type, object existing, CmSerializationContext context)
        {
            Type itemType = ItemType(type);
            // Each item is read without an existing value; child elements not named Item are
            // ignored.
            var items = element.ChildNodes.OfType<XmlElement>().Where(e => e.Name == ItemName)
                .Select(e => Read(e, itemType, null, context)).ToList();
            if (type.IsArray)
            {
                // Arrays are always rebuilt at the length that was read.
                Array array = Array.CreateInstance(itemType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            IList list = existing as IList;
            // A missing or read-only list is replaced: List<T> for an interface or abstract type,
            // otherwise an instance of the declared type.
            if (list == null || list.IsReadOnly)
            {
                list = (IList)(type.IsInterface || type.IsAbstract ? Create(typeof(List<>).MakeGenericType(itemType)) : Create(type));
            }
            // Cleared first, so an in-place list ends with exactly the items read rather than the
            // old ones plus the new.
            list.Clear();
            foreach (object item in items)
            {
                list.Add(item);
            }
            return list;
        }

        public static XmlElement Child(XmlElement element, string name)
        {
            return element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.Name == name);
        }

        public static SerializationException MissingMember(string name)
        {
            return new SerializationException(String.Format(CultureInfo.InvariantCulture, "Required member '{0}' is missing", name));
        }

        private static object Create(Type type)
        {
            // Prefers a parameterless constructor, even a private one. Without one, the object is
            // created without running any constructor, so field initializers do not run either.
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return FormatterServices.GetUninitializedObject(type);
        }

        private static bool IsContract(Type type)
        {
            return type.GetCustomAttribute<CmDataContractAttribute>(false) != null;
        }

        private static Type ItemType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            // Uses the type itself when it is IEnumerable<T>, else the first IEnumerable<T> it
            // implements: List<int> gives int, ArrayList gives object.
            Type enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable != null ? enumerable.GetGenericArguments()[0] : typeof(object);
        }

        private static bool IsPlainValue(Type type)
        {
            // Primitive covers bool, char, the integer types, double and float; decimal is not
            // primitive, hence its own test.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) ||
                   type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) ||
                   type == typeof(Guid) || type == typeof(Uri) || type == typeof(Version);
        }

        private static string FormatValue(object value)
        {
            switch (value)
            {
                case string s: return s;
                case bool b: return XmlConvert.ToString(b);
                // Round-trip mode keeps whether the DateTime was local, UTC or unspecified,
                // matching the mode used on read.
                case DateTime d: return XmlConvert.ToString(d, XmlDateTimeSerializationMode.RoundtripKind);
                case DateTimeOffset o: return XmlConvert.ToString(o);
                case TimeSpan t: return XmlConvert.ToString(t);
                // "R" with the invariant culture gives text that parses back to the same double
                // under any culture.
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case Uri u: return u.OriginalString;
                // Enums are written by name (flags as comma-separated names) to match Enum.Parse
                // on read; other formattable values such as int or decimal use the invariant
                // culture.
                case IFormattable f: return value.GetType().IsEnum ? value.ToString() : f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static object ParseValue(string text, Type type, string name)
        {
            try
            {
                if (type == typeof(string)) return text;
                if (type.IsEnum) return Enum.Parse(type, text);
                if (type == typeof(bool)) return XmlConvert.ToBoolean(text);
                if (type == typeof(DateTime)) return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
                if (type == typeof(DateTimeOffset)) return XmlConvert.ToDateTimeOffset(text);
                if (type == typeof(TimeSpan)) return XmlConvert.ToTimeSpan(text);
                if (type == typeof(Guid)) return new Guid(text);
                // RelativeOrAbsolute accepts the OriginalString that was written, even when it is
                // relative.
                if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
                if (type == typeof(Version)) return new Version(text);
                // Left over here are the remaining primitives and decimal, parsed with the
                // invariant culture to match FormatValue.
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                // Parse failures become a SerializationException that names the element and the
                // bad text, with the original as inner exception.
                throw new SerializationException(String.Format(CultureInfo.InvariantCulture,
                    "Member '{0}': '{1}' is not a valid {2}", name, text, type.Name), e);
            }
        }

        /// <summary>The <see cref="CmDataMemberAttribute"/> fields and properties of a type and its bases.</summary>
        private static IEnumerable<CmMember> Members(Type type)
        {
            // DeclaredOnly, together with the walk over the bases, also finds private members of
            // base classes, which a lookup on the derived type alone would not return.
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MemberInfo member in t.GetFields(flags).Cast<MemberInfo>().Concat(t.GetProperties(flags)))
                {
                    // An inherited lookup also finds the attribute declared on an overridden base
                    // property.
                    var attribute = member.GetCustomAttribute<CmDataMemberAttribute>(true);
                    if (attribute != null)
                    {
                        yield return new CmMember(member, attribute);
                    }
                }
            }
        }

        private sealed class CmMember
        {
            private readonly MemberInfo m_Member;

            public CmMember(MemberInfo member, CmDataMemberAttribute attribute)
            {
                m_Member = member;
                Name = String.IsNullOrEmpty(attribute.MemberName) ? member.Name : attribute.MemberName;
                IsRequired = attribute.IsRequired;
                // SerializationType, when set, replaces the member's own type as the declared type
                // for both writing and reading.
                Type = attribute.SerializationType ?? (member as FieldInfo)?.FieldType ?? ((PropertyInfo)member).PropertyType;
            }

            public string Name { get; }
            public bool IsRequired { get; }
            public Type Type { get; }

            public object GetValue(object instance)
            {
                return m_Member is FieldInfo field ? field.GetValue(instance) : ((PropertyInfo)m_Member).GetValue(instance);
            }

            public void SetValue(object instance, object value)
            {
                // A property without a setter is left as it is; its value can only arrive through
                // an in-place fill.
                if (m_Member is FieldInfo field)
                {
                    field.SetValue(instance, value);
                }
                else if (((PropertyInfo)m_Member).CanWrite)
                {
                    ((PropertyInfo)m_Member).SetValue(instance, value);
                }
            }
        }
    }
}
