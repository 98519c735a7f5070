/*
 * Loads level XML from a file or a Unity Resources text asset and parses it into an XDocument. It
 * can first turn a map_settings root into a map root with a self-closed setting child. Parse<T>
 * then maps each child element of the root named by T's DataSealed attribute to a new T. It fills
 * the public properties that carry DataVaribles from the element's attributes of the same names. A
 * successful Load must come first, or Parse returns an empty array.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;

public class LoaderOnXml {

    private bool _loaded;
    private System.Xml.Linq.XDocument xml;
    private string data_xml = string.Empty;

    public LoaderOnXml() {

    }


    /// <summary>
    /// Always reparses, even after an earlier load.
    /// </summary>
    public void Load(string text) {
        // The greedy .* runs to the last > on the line, so the opening tag must end its line. For
        // example, a line holding map_settings with width="9" becomes a map tag, a newline, and a
        // setting tag with width="9" closed by />.
        string attribute = Regex.Match(text, @"(?<=<map_settings)(.*)(?=>)").Value;
        string converted = text.Replace(("<map_settings" + attribute + ">"), ("<map>\n<setting" + attribute + " />"));
        converted = converted.Replace(("</map_settings>"), "</map>");
        data_xml = converted;
        xml = XDocument.Parse(data_xml);
        _loaded = true;
    }

    public void Load(string patch, bool resources, bool split) {
        // Once anything has loaded, further calls do nothing.
        if (_loaded) return;
        // A file path is used only when resources is false and the file exists; otherwise the path
        // is tried as a Resources asset, so a missing file falls back to Resources.Load.
        if (!resources && File.Exists(patch)) {
            data_xml = File.ReadAllText(patch);
            _loaded = true;
        } else {
            object loaded_obj = Resources.Load(patch, typeof(TextAsset));
            if (loaded_obj != null) {
                data_xml = (loaded_obj as TextAsset).text;
                _loaded = true;
            }
        }
        if (_loaded) {
            if (split) {
                string attribute = Regex.Match(data_xml, @"(?<=<map_settings)(.*)(?=>)").Value;
                string converted = data_xml.Replace(("<map_settings" + attribute + ">"), ("<map>\n<setting" + attribute + " />"));
                converted = converted.Replace(("</map_settings>"), "</map>");
                data_xml = converted;
            }
            // XDocument.Parse throws on malformed XML, and nothing here catches it.
            xml = XDocument.Parse(data_xml);
            Debug.Log("Load OK");
        }
    }

    public T[] Parse<T>() {
        if (!_loaded) return new T[0];
        // A type without DataSealed gives null here. The exception this causes at the loop below
        // is caught, and an empty array is returned.
        ResponceFind responce = GetPropertySaved(typeof(T));
        List<T> list_cash = new List<T>();
        try {
            foreach (XElement element in xml.Root.Elements(responce.Name_Xml)) {
                // T needs a public parameterless constructor; otherwise the exception stops
                // parsing.
                T temp_load = (T)(Activator.CreateInstance(typeof(T)));
                foreach (var c in responce.finder) {
                    string attribute_name = c.NameXml;
                    XAttribute attribute = element.Attribute(attribute_name);
                    // A missing attribute leaves the property at the value its constructor set.
                    if (attribute != null) {
                        c.target = temp_load;
                        string attribute_value = attribute.Value;
                        // Only string, int, float and bool properties are filled; others are
                        // skipped. The parses use the current culture, so a value like 1.5 can
                        // fail where the decimal separator is a comma.
                        if (c.GetTypeProp == typeof(string)) c.SetValue = attribute_value;
                        else if (c.GetTypeProp == typeof(int)) c.SetValue = int.Parse(attribute_value);
                        else if (c.GetTypeProp == typeof(float)) c.SetValue = float.Parse(attribute_value);
                        else if (c.GetTypeProp == typeof(bool)) c.SetValue = bool.Parse(attribute_value);
                    }
                }
                list_cash.Add(temp_load);
            }
        } catch (Exception e) { Debug.Log("Eror Parse: "  + e.Message); }
        return list_cash.ToArray();
    }

    private ResponceFind GetPropertySaved(System.Type current_type) {
        // GetProperties returns public properties only.
        PropertyInfo[] properties = current_type.GetProperties();
        ResponceFind responce = new ResponceFind();

        object[] atts_seal = current_type.GetCustomAttributes(typeof(DataSealed), false);
        if (atts_seal.Length > 0) responce.Name_Xml = (atts_seal[0] as DataSealed).Name;
        else return null;

        foreach (PropertyInfo p in properties) {
            object[] attributes = p.GetCustomAttributes(typeof(DataVaribles), false);
            if (attributes.Length > 0) responce.finder.Add(new InfoFindProp(null, p));
        }
        return responce;
    }

    private class ResponceFind {
        public List<InfoFindProp> finder = new List<InfoFindProp>();
        public string Name_Xml = string.Empty;
    }

    private class InfoFindProp {
        public object target;
        private PropertyInfo prop_info;

        public InfoFindProp(object root_obj, PropertyInfo prop_info) {
            this.prop_info = prop_info;
            target = root_obj;
        }

        /// <summary>
        /// Without a target, both accessors do nothing; Parse sets target before each write.
        /// </summary>
        public object SetValue { set { if (target != null && prop_info != null) prop_info.SetValue(target, value, null); } }
        public object GetValue { get { if (target != null && prop_info != null) return prop_info.GetValue(target, null); return null; } }

        public string Name { get { if (prop_info != null) return prop_info.Name; return string.Empty; } }

        public string NameXml { get { if (prop_info != null) {
                    object[] atts = prop_info.GetCustomAttributes(typeof(DataVaribles), false);
                    // Assumes the property has DataVaribles, which holds because GetPropertySaved
                    // only wraps such properties.
                    return (atts[0] as DataVaribles).Name;
                }
                return string.Empty;
            }
        }

        public override string ToString() {
            return this.Name;
        }

        public Type GetTypeProp { get { if (prop_info != null) return prop_info.PropertyType; return null; } }
    }

    /// <summary>
    /// Put on a class; the name is the XML element that Parse reads for it.
    /// </summary>
    public class DataSealed : Attribute {
        private string _name = string.Empty;

        public DataSealed(string name) {
            _name = name;
        }

        public string Name { get { return _name; } }
    }

    /// <summary>
    /// Put on a public property; the name is the XML attribute that fills it.
    /// </summary>
    public class DataVaribles : Attribute {
        private string _name = string.Empty;

        public DataVaribles(string name) {
            _name = name;
        }

        public string Name { get { return _name; } }
    }
}
