// Part of the stand-in for the native library "FCM": FCMX messages <-> XML, driven by the
// message descriptors, with element names as RenveLor.Core's FcmxManager reads them.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace FCM.Core
{
    /// <summary>
    /// A message is an element, each field a child element named after the field (cut_data_header_section
    /// is CutDataHeaderSection, cutting_mat_id is CuttingMatID), a repeated field one child per item and a
    /// oneof only the member that is set. Fields holding their default value are left out, as in proto3.
    /// </summary>
    internal static class FcmxXml
    {
        internal static XElement ToElement(string name, IMessage message)
        {
            var element = new XElement(name);
            foreach (var field in message.Descriptor.Fields.InDeclarationOrder())
            {
                var value = field.Accessor.GetValue(message);
                foreach (var item in field.IsRepeated ? ((IEnumerable)value).Cast<object>() : new[] { value })
                {
                    if (field.IsRepeated || !IsDefault(item))
                    {
                        element.Add(item is IMessage child ? ToElement(ElementName(field), child) : new XElement(ElementName(field), ToText(field, item)));
                    }
                }
            }
            return element;
        }

        internal static T FromElement<T>(XElement element, T message) where T : IMessage
        {
            foreach (var child in element.Elements())
            {
                var field = message.Descriptor.Fields.InDeclarationOrder().FirstOrDefault(f => ElementName(f) == child.Name.LocalName);
                if (field == null)
                {
                    continue;
                }
                var value = field.FieldType == FieldType.Message
                    ? FromElement(child, field.MessageType.Parser.ParseFrom(ByteString.Empty))
                    : FromText(field, child.Value);
                if (field.IsRepeated)
                {
                    ((IList)field.Accessor.GetValue(message)).Add(value);
                }
                else
                {
                    field.Accessor.SetValue(message, value);
                }
            }
            return message;
        }

        private static string ElementName(FieldDescriptor field)
            => string.Concat(field.Name.Split('_').Select(word => word == "id" ? "ID" : char.ToUpperInvariant(word[0]) + word.Substring(1)));

        private static bool IsDefault(object value) => value switch
        {
            null => true,
            string text => text.Length == 0,
            ByteString bytes => bytes.IsEmpty,
            bool flag => !flag,
            IMessage => false,
            _ => Convert.ToDouble(value, CultureInfo.InvariantCulture) == 0,
        };

        private static string ToText(FieldDescriptor field, object value) => value switch
        {
            bool flag => XmlConvert.ToString(flag),
            double number => XmlConvert.ToString(number),
            float number => XmlConvert.ToString(number),
            ByteString bytes => bytes.ToBase64(),
            Enum => field.EnumType.FindValueByNumber(Convert.ToInt32(value))?.Name ?? Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture),
            IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
            _ => value.ToString(),
        };

        private static object FromText(FieldDescriptor field, string text) => field.FieldType switch
        {
            FieldType.String => text,
            FieldType.Bool => XmlConvert.ToBoolean(text),
            FieldType.Double => XmlConvert.ToDouble(text),
            FieldType.Float => XmlConvert.ToSingle(text),
            FieldType.Bytes => ByteString.FromBase64(text),
            FieldType.Enum => Enum.ToObject(field.EnumType.ClrType, field.EnumType.FindValueByName(text)?.Number ?? int.Parse(text, CultureInfo.InvariantCulture)),
            FieldType.Int32 or FieldType.SInt32 or FieldType.SFixed32 => int.Parse(text, CultureInfo.InvariantCulture),
            FieldType.UInt32 or FieldType.Fixed32 => uint.Parse(text, CultureInfo.InvariantCulture),
            FieldType.Int64 or FieldType.SInt64 or FieldType.SFixed64 => long.Parse(text, CultureInfo.InvariantCulture),
            _ => (object)ulong.Parse(text, CultureInfo.InvariantCulture),
        };
    }
}
