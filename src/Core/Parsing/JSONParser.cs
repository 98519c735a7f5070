/*
 * Converts between JSON text and plain dictionaries on top of JSONObject. JSONToDict parses the
 * text into a JSONObject and hands it to the recursive JSONObjectToDict, which yields nested
 * dictionaries, lists and string values. The DictToJSON overloads copy their input into an object
 * dictionary and write every value as a JSON string field. The two array helpers build a JSON
 * array from a list of strings or an array of ints.
 */
using System.Collections.Generic;
using System.Collections;


namespace Core.Parsing
{
    public class JSONParser
    {
        public JSONParser()
        {

        }

        /// <summary>
        /// Walks the object's keys and list in parallel, so keys[i] names the value at list[i]; a
        /// null object yields an empty dictionary.
        /// </summary>
        private static Dictionary <string, object> JSONObjectToDict (JSONObject jO)
        {
            Dictionary <string, object> dict = new Dictionary<string, object>();

            if (jO == null)
            {
                return dict;
            }

            ArrayList keys = jO.keys;
            for(int i = 0; i < keys.Count; i ++)
            {
                string keyOrig = keys[i].ToString();
                string key = keyOrig;
                // A key whose text still starts with a quote has that one leading character
                // removed, while keyOrig keeps the original text for the GetField lookup.
                if (key.Substring(0, 1) == "\"")
                {
                    key = key.Substring(1);
                }
                JSONObject jObj = jO.list[i] as JSONObject;
                // A child with no keys but with list entries is treated as an array, and each
                // element is converted recursively into a dictionary, so the key maps to a List of
                // dictionaries.
                if ((jObj.keys.Count == 0) && (jObj.list.Count > 0))
                {
                    List <object> list = new List <object>();
                    for (int j = 0; j < jObj.list.Count; j ++)
                    {
                        list.Add (JSONObjectToDict (jObj.list[j] as JSONObject));
                    }
                    dict.Add (key, list);
                }
                else
                {
                    JSONObject obj = jO.GetField(keyOrig);
                    // A child that carries string text is stored as that text.
                    if (obj.str != null)
                    {
                        dict.Add (key, obj.str);
                    }
                    else if (jO.list.Count != 0)
                    {
                        // Numbers and booleans are stored as the text JSONObject.ToString produces
                        // for them rather than as numeric or bool values; any other value is
                        // converted recursively into a nested dictionary.
                        if ( ((jO.list[i] as JSONObject).type == JSONObject.Type.NUMBER) ||
                             ((jO.list[i] as JSONObject).type == JSONObject.Type.BOOL))
                        {
                            dict.Add (key, jO.list[i].ToString());
                        }
                        else if ((jO.list[i] as JSONObject).type == JSONObject.Type.STRING)
                        {
                            dict.Add (key, jO.list[i] as string);
                        }
                        else
                        {
                            dict.Add (key, JSONObjectToDict (jO.list[i] as JSONObject));
                        }
                    }
                    else if (jO.list.Count == 0)
                    {
                        dict.Add (key, null);
                    }
                }
            }

            return dict;
        }

        public static Dictionary <string, object> JSONToDict (string json_text)
        {
            Dictionary <string, object> dict = new Dictionary<string, object>();

            // если в файле пусто то выходим с пустым словарем
            if ((json_text == null) || (json_text == string.Empty))
            {
                return dict;
            }

            // анализируем файл в json формат
            JSONObject obj = new JSONObject (json_text);
            dict = JSONObjectToDict(obj);

            return dict;
        }

		public static string DictToJSON (Dictionary <string, string> inParams)
        {
            Dictionary <string, object> tempDict = new Dictionary<string, object>();

			foreach(var field in inParams)
            {
                tempDict.Add (field.Key, field.Value);
            }

            return DictToJSON(tempDict);
        }

        public static string DictToJSON (SortedDictionary <string, string> inParams)
        {
            Dictionary <string, object> tempDict = new Dictionary<string, object>();
            
            foreach (var field in inParams)
            {
                tempDict.Add (field.Key, field.Value);
            }

            return DictToJSON(tempDict);
        }

        /// <summary>
        /// Every value goes through ToString, so each becomes a JSON string field whatever its
        /// type, and values must be non-null. The two typed overloads above end up here.
        /// </summary>
        public static string DictToJSON (Dictionary <string, object> inParams)
        {
            JSONObject jsonData = new JSONObject();
            
            foreach (var field in inParams)
            {
                jsonData.AddField(field.Key, field.Value.ToString());
            }

            return jsonData.ToString();
        }

        /// <summary>
        /// Builds a JSON array with one element per list entry, in list order.
        /// </summary>
        public static string ListStringToJSON (List <string> inParams)
        {
            JSONObject jsonData = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < inParams.Count; i ++)
            {
                jsonData.Add(new JSONObject(inParams[i]));
            }
            
            return jsonData.ToString();
        }

        public static string ArrayIntToJSON (int [] inParams)
        {
            JSONObject jsonData = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < inParams.Length; i ++)
            {
                jsonData.AddField(inParams[i]);
            }
            
            return jsonData.ToString();
        }
    }
}
