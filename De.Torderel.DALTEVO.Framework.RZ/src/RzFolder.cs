/*
 * Holds the orders of one folder by key and keeps its identifying values in a shared
 * RzFolderDefinition; the folder's Id, Client, Year and Consultant properties read and write that
 * object directly. State and CurrentProgress are plain values, and RzPollingThread returns
 * CurrentProgress after the folder manager updates it. Custom properties are a string-to-string
 * dictionary that moves to and from the CC folder's custom data as BinaryFormatter bytes. Reading
 * them back goes through a binder that admits only strings, arrays and core-library generic
 * collections, and each of these steps logs its exception and returns null instead of throwing.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Linq.Expressions;
using Datev.CC.Interfaces;
using De.Torderel.DALTEVO.Framework.Utils;
using System.Reflection;
#endregion

namespace De.Torderel.DALTEVO.Framework.RZ
{
    public class RzFolder
    {
        /// <summary>
        /// The constructor replaces this initial value with the definition it is given; that object
        /// is shared, not copied, so the pass-through properties below change it for every holder.
        /// </summary>
        private RzFolderDefinition _rzFolderDef = new RzFolderDefinition();
        /// <summary>
        /// Orders exposes this dictionary itself, so callers add and remove orders on it directly.
        /// </summary>
        private Dictionary<string,RzOrder> _rzOrders = new Dictionary<string, RzOrder>();
        private Dictionary<string, string> _customProperties = new Dictionary<string, string>();

        public Dictionary<string, string> CustomProperties
        {
            get { return _customProperties; }
            set { _customProperties = value; }
        }
       private int _currentProgress;
        private RzFolderState _state;
      
        public RzFolder(RzFolderDefinition rzFolderDef)
        {
            _rzFolderDef = rzFolderDef;
        }

        public RzFolderDefinition Definition
        {
            get { return _rzFolderDef; }
        }

        public int? Id
        {
            set { _rzFolderDef.Id = value; }
            get { return _rzFolderDef.Id; }
        }

        public int Client
        {
            get { return _rzFolderDef.Client; }
            set { _rzFolderDef.Client = value; }
        }
        public int Year
        {
            get { return _rzFolderDef.Year; }
            set { _rzFolderDef.Year = value; }
        }
        public int Consultant
        {
            get { return _rzFolderDef.Consultant; }
            set { _rzFolderDef.Consultant = value; }
        }

        public Dictionary<string, RzOrder> Orders
        {
            get { return _rzOrders; }
        }

        public RzFolderState State
        {
            set 
            {
                _state = value;
            }
            get { return _state; }
        }

        public int CurrentProgress
        {
            set
            {
                _currentProgress = value;
            }
            get { return _currentProgress; }
        }

        /// <summary>
        /// Deserializes the custom data of the CC-Folder.
        /// </summary>
        /// <param name="ccFolder"></param>
        /// <returns></returns>
        internal Dictionary<string, string> GetCustomProperties(ICCFolder ccFolder)
        {
            try
            {
     
                // The as cast turns any other allowed type, such as a List<string>, into null, and
                // a failed read already yields null, so callers get null in both cases.
                return DeserializeCustomProperties(ccFolder.GetCustomData()) as Dictionary<string, string>;


            }
            catch (Exception ex)
            {
                LoggingService.Log(
                    LogLevelEnum.Error,
                    "RzFolder.GetCustomProperties failed " + ex.Message);
            }
            return null;
        }

        internal void SetCustomProperties(ICCFolder ccFolder, object props)
        {
            try
            {
                ccFolder.SetCustomData(SerializeCustomProperties());
            }
            catch (Exception ex)
            {
                LoggingService.Log(
                     LogLevelEnum.Error,
                     "RzFolder.SetCustomProperties failed " + ex.Message);
            }
        }

        private object DeserializeCustomProperties(byte[] mem)
        {
            try
            {
                BinaryFormatter deserializer = new BinaryFormatter();
                // The binder must be set before Deserialize: every type named in the stream then
                // goes through CustomPropertiesBinder, and a rejected type throws
                // SerializationException, which the catch below turns into null.
                deserializer.Binder = new CustomPropertiesBinder();
                object obj;
                using (MemoryStream rawStream = new MemoryStream(mem))
                {
                    rawStream.Position = 0;
                    obj = deserializer.Deserialize(rawStream);
                }
                return obj;
            }
            catch (Exception ex)
            {
                LoggingService.Log(
                     LogLevelEnum.Error,
                     "RzFolder.DeserializeCustomProperties failed : " + ex.Message);
                return null;
            }
        }

        public byte[] SerializeCustomProperties() 
        {
            try
            {
                using (MemoryStream rawStream = new MemoryStream())
                {
                    BinaryFormatter serializer = new BinaryFormatter();
                    // Written without a binder, so if the dictionary held a type outside the
                    // binder's rules, writing would succeed but reading it back would fail.
                    serializer.Serialize(rawStream, _customProperties);
                    return rawStream.GetBuffer();
                }
            }
            catch (Exception ex)
            {
                LoggingService.Log(
                        LogLevelEnum.Error,
                        "RzFolder.SerializeCustomProperties failed : " + ex.Message); 
                return null;
            }
        }

        /// <summary>
        /// Prints each character and its numeric UTF-16 code on its own line; an empty string
        /// prints nothing.
        /// </summary>
        public void DumpEachCharacter(string text)
        {
            foreach (char c in text)
            {
                Console.WriteLine(string.Format("{0} : {1}", c, Convert.ToInt32(c)));
            } // foreach
        }

        /// <summary>
        /// Restricts deserialization of custom properties to string collections.
        /// </summary>
        private sealed class CustomPropertiesBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Joins type and assembly into an assembly-qualified name; with throwOnError false
                // an unknown type comes back as null, which IsAllowedType rejects.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (!IsAllowedType(type))
                {
                    throw new SerializationException("RzFolder: type not allowed in custom properties : " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Recursive check: arrays are judged by their element type and string passes. Any
            /// other type must come from the core library's System.Collections.Generic namespace,
            /// must not be a delegate, and all its generic arguments must pass. For example,
            /// List&lt;string&gt;[] passes by way of List&lt;string&gt; and then string, while
            /// Dictionary&lt;string,int&gt; fails because int is in System, not
            /// System.Collections.Generic.
            /// </summary>
            private static bool IsAllowedType(Type type)
            {
                if (type == null)
                    return false;
                if (type.IsArray)
                    return IsAllowedType(type.GetElementType());
                if (type == typeof(string))
                    return true;
                if (type.Assembly != typeof(object).Assembly
                    || type.Namespace != "System.Collections.Generic"
                    || typeof(Delegate).IsAssignableFrom(type))
                    return false;
                foreach (Type arg in type.GetGenericArguments())
                {
                    if (!IsAllowedType(arg))
                        return false;
                }
                return true;
            }
        }
     }
}
