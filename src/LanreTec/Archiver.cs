/*
 * Saves any object to a file and loads it back, either with the binary formatter or as XML. Each
 * operation reports success through ok and errMsg instead of throwing, and has a short overload
 * that discards those flags. Any exception while reading or writing is caught and turned into ok
 * false with its message. Binary loading installs a binder that resolves each type named in the
 * stream. The binder accepts a type only if IsAllowed passes it, and the assembly it accepts is
 * the one that declares the requested type, unless that is the core library, which it never
 * accepts whole.
 */
using System;
using System.Collections.Generic;

namespace LanreTec
{
    public class Archiver
    {
        /// <summary>
        /// The formatter consults this for every type name in the stream; a refused type throws,
        /// which Load catches and reports.
        /// </summary>
        class RestrictedBinder : System.Runtime.Serialization.SerializationBinder
        {
            System.Reflection.Assembly trustedAssembly;

            public RestrictedBinder(System.Reflection.Assembly trusted)
            {
                trustedAssembly = trusted;
            }

            public override Type BindToType(string assemblyName, string typeName)
            {
                // Type.GetType returns null when the name cannot be resolved, and that is refused
                // too.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new System.Runtime.Serialization.SerializationException("Type not allowed : " + typeName);
                }
                return type;
            }

            bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, recursively, so int[][] passes because
                // int does.
                if (type.IsArray) return IsAllowed(type.GetElementType());
                if (type.IsPrimitive || type == typeof(string)) return true;
                if (type.IsGenericType)
                {
                    Type def = type.GetGenericTypeDefinition();
                    // Only List<> or generic definitions from the accepted assembly pass, and then
                    // every type argument must pass as well; List<ScoreData> passes when ScoreData
                    // comes from that assembly.
                    if (def != typeof(List<>) && def.Assembly != trustedAssembly) return false;
                    foreach (Type arg in type.GetGenericArguments())
                    {
                        if (!IsAllowed(arg)) return false;
                    }
                    return true;
                }
                // Any other type must be declared in the accepted assembly.
                return type.Assembly == trustedAssembly;
            }
        }

        public static void Save<T>(T data, string filePath)
        {
            bool ok;
            string errMsg;
            Save<T>(data, filePath, out ok, out errMsg);
        }

        public static void Save<T>(T data, string filePath, out bool ok, out string errMsg)
        {
            ok = true;
            errMsg = string.Empty;
            try
            {
                System.IO.FileStream file;
                // An absent file is created; an existing one is opened for writing from its start.
                if (!System.IO.File.Exists(filePath))
                {
                    file = System.IO.File.Create(filePath);
                }
                else
                {
                    file = new System.IO.FileStream(filePath, System.IO.FileMode.Open);
                }

                using (file)
                {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                    bf.Serialize(file, data);

                    file.Flush();
                    file.Close();
                }
            }
            catch(Exception ex)
            {
                ok = false;
                errMsg = ex.Message;
            }
        }

        public static T Load<T>(string filePath)
        {
            bool ok;
            string errMsg;
            return Load<T>(filePath, out ok, out errMsg);
        }

        public static T Load<T>(string filePath, out bool ok, out string errMsg)
        {
            // Stays default when the file is missing, so callers get null for reference types
            // while ok is still true.
            T result = default(T);
            ok = true;
            errMsg = string.Empty;
            try
            {
	            if (System.IO.File.Exists(filePath))
	            {
		            using (System.IO.Stream file = new System.IO.FileStream(filePath, System.IO.FileMode.Open))
		            {
		                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		                // The accepted assembly is the one declaring T, so types from the same
		                // assembly as the saved class can load; a T of the core library accepts none of
		                // its other types.
		                bf.Binder = new RestrictedBinder(typeof(T).Assembly == typeof(object).Assembly ? null : typeof(T).Assembly);

		                // The cast throws when the file holds another type, which also ends in ok
		                // false.
		                result = (T)bf.Deserialize(file);

	       	            file.Close();

		                return result;
		            }
	            }               
            }
            catch (Exception ex)
            {
                ok = false;             
                errMsg = ex.Message;
                return default(T);
            }
	        return default(T);
        }

        public static void SaveXml<T>(T data, string filePath)
        {
            bool ok;
            string errMsg;
            SaveXml<T>(data, filePath, out ok, out errMsg);
        }

        public static void SaveXml<T>(T data, string filePath, out bool ok, out string errMsg)
        {
            ok = true;
            errMsg = string.Empty;
            try
            {
                System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(T));
                // StreamWriter replaces any existing file contents.
                using (System.IO.TextWriter tw = new System.IO.StreamWriter(filePath))
                {
                    xs.Serialize(tw, data);
                    tw.Close();
                }
            }
            catch(Exception ex)
            {
                ok = false;
                errMsg = ex.Message;
            }
        }

        public static T LoadXml<T>(string filePath)
        {
            bool ok;
            string errMsg;
            return LoadXml<T>(filePath, out ok, out errMsg);
        }

        public static T LoadXml<T>(string filePath, out bool ok, out string errMsg)
        {
            ok = true;
            errMsg = string.Empty;
            try
            {
                if (System.IO.File.Exists(filePath))
                {
                    System.Xml.Serialization.XmlSerializer xs = new System.Xml.Serialization.XmlSerializer(typeof(T));
                    using (System.IO.TextReader reader = new System.IO.StreamReader(filePath))
                    {
                        System.Xml.XmlReaderSettings settings = new System.Xml.XmlReaderSettings();
                        // With no resolver, the reader fetches nothing that the document refers to
                        // outside itself.
                        settings.XmlResolver = null;
                        using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(reader, settings))
                        {
                            T res = (T)xs.Deserialize(xmlReader);
                            reader.Close();
                            return res;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ok = false;
                errMsg = ex.Message;
                
            }
            // Reached for a missing file with ok true, and after an exception with ok false.
            return default(T);
        }
    }
}
