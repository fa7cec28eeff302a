// Stand-in for Photon's serialization protocol: the values a property or event may carry, as JSON for the room server's wire.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json.Nodes;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

internal static class PhotonWire
{
    // Checks that a value can be sent and brings it to the form every reader sees: an enum becomes its int.
    public static object Normalize(object value)
    {
        switch (value)
        {
            case null:
                return null;
            case Enum e:
                return Convert.ToInt32(e, CultureInfo.InvariantCulture);
            // Only these types and object[] pass here, and anything else throws, including typed
            // arrays such as byte[] or int[], Vector2, Quaternion and PhotonPlayer, which PUN can
            // send.
            case int or bool or string or float or double or long or Vector3:
                return value;
            // Photon keeps a byte or short as its own type. Here it arrives as a boxed int, so a
            // reader that casts the received value straight to byte throws an
            // InvalidCastException.
            case byte or sbyte or short or ushort:
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            case object[] array:
                object[] copy = new object[array.Length];
                for (int i = 0; i < array.Length; i++)
                {
                    copy[i] = Normalize(array[i]);
                }
                return copy;
            case Hashtable table:
                return NormalizeTable(table);
        }
        throw new ArgumentException("Photon cannot send a value of type " + value.GetType().FullName);
    }

    public static Hashtable NormalizeTable(Hashtable table)
    {
        Hashtable copy = new Hashtable();
        if (table != null)
        {
            foreach (KeyValuePair<object, object> pair in table)
            {
                copy[Normalize(pair.Key)] = Normalize(pair.Value);
            }
        }
        return copy;
    }

    public static JsonNode Encode(object value)
    {
        switch (Normalize(value))
        {
            case null:
                return null;
            case int i:
                return new JsonObject { ["i"] = i };
            case long l:
                return new JsonObject { ["l"] = l };
            case bool b:
                return new JsonObject { ["b"] = b };
            case string s:
                return new JsonObject { ["s"] = s };
            case float f:
                return new JsonObject { ["f"] = Text(f) };
            case double d:
                return new JsonObject { ["d"] = d.ToString("R", CultureInfo.InvariantCulture) };
            case Vector3 v:
                return new JsonObject { ["v3"] = new JsonArray(Text(v.x), Text(v.y), Text(v.z)) };
            case object[] array:
                JsonArray items = new JsonArray();
                foreach (object item in array)
                {
                    items.Add(Encode(item));
                }
                return new JsonObject { ["a"] = items };
            case Hashtable table:
                return new JsonObject { ["h"] = EncodeTable(table) };
        }
        throw new ArgumentException("Photon cannot send " + value);
    }

    public static object Decode(JsonNode node)
    {
        if (node == null)
        {
            return null;
        }
        JsonObject tagged = node.AsObject();
        foreach (KeyValuePair<string, JsonNode> pair in tagged)
        {
            switch (pair.Key)
            {
                case "i": return pair.Value.GetValue<int>();
                case "l": return pair.Value.GetValue<long>();
                case "b": return pair.Value.GetValue<bool>();
                case "s": return pair.Value.GetValue<string>();
                case "f": return ParseFloat(pair.Value);
                case "d": return double.Parse(pair.Value.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture);
                case "v3":
                    JsonArray xyz = pair.Value.AsArray();
                    return new Vector3(ParseFloat(xyz[0]), ParseFloat(xyz[1]), ParseFloat(xyz[2]));
                case "a":
                    JsonArray items = pair.Value.AsArray();
                    object[] array = new object[items.Count];
                    for (int i = 0; i < array.Length; i++)
                    {
                        array[i] = Decode(items[i]);
                    }
                    return array;
                case "h":
                    return DecodeTable(pair.Value);
            }
        }
        throw new FormatException("Unknown value on the wire: " + node.ToJsonString());
    }

    // A table goes as a list of [key, value] pairs, so keys keep their types.
    public static JsonArray EncodeTable(Hashtable table)
    {
        JsonArray pairs = new JsonArray();
        if (table != null)
        {
            foreach (KeyValuePair<object, object> pair in table)
            {
                pairs.Add(new JsonArray(Encode(pair.Key), Encode(pair.Value)));
            }
        }
        return pairs;
    }

    public static Hashtable DecodeTable(JsonNode node)
    {
        Hashtable table = new Hashtable();
        if (node != null)
        {
            foreach (JsonNode pair in node.AsArray())
            {
                table[Decode(pair[0])] = Decode(pair[1]);
            }
        }
        return table;
    }

    // Applies a change to a cached table as Photon does: a null value removes the key.
    public static void Merge(Hashtable target, Hashtable changes)
    {
        foreach (KeyValuePair<object, object> pair in changes)
        {
            if (pair.Value == null)
            {
                target.Remove(pair.Key);
            }
            else
            {
                target[pair.Key] = pair.Value;
            }
        }
    }

    static string Text(float f)
    {
        return f.ToString("R", CultureInfo.InvariantCulture);
    }

    static float ParseFloat(JsonNode node)
    {
        return float.Parse(node.GetValue<string>(), NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    public static double UnixSeconds()
    {
        return (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
    }
}
