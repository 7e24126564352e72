#region usings
using System;
using System.Reflection;
using System.Collections;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.IO;
using NDO.Provider;
using NDO.Common;
using NDO.Common.Log;
#endregion usings

namespace NDO
{
    /// <summary>
    /// Provides helper methods for populating objects from a IDataReader, Xml, serialize a collection into Xml, etc.
    /// </summary>
    public class DataHelper
    {
        /// <summary>
        /// Takes the reader by ref so the caller's variable is cleared. The finally block sets it
        /// to null even when Close or Dispose throws. A null reader is ignored.
        /// </summary>
        private static void CloseReader(ref IDataReader reader)
        {
            if (reader == null)
                return;
            try
            {
                reader.Close();
                reader.Dispose();
            }
            finally
            {
                reader = null;
            }
        }
        #region CreateReturnArray
        /// <summary>
        /// Creates the return array.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="lst">The LST.</param>
        /// <returns></returns>
        private static System.Array CreateReturnArray(Type type, IList lst)
        {
            // A null list yields a null array rather than an empty one.
            if (lst == null)
                return null;

            // The element type is objType, so callers can cast the result to a typed array. CopyTo
            // throws if an element is not assignable to that type.
            Array retArray = Array.CreateInstance(type, lst.Count);
            lst.CopyTo(retArray, 0);

            return retArray;

        }
        #endregion
        #region GetOrdinals
        /// <summary>
        /// Maps each settable property to the reader column with the same name. Entry i belongs to
        /// ps[i], and -1 means there is no such column.
        /// </summary>
        private static int[] GetOrdinals(PropertyInfo[] objProperties, IDataReader dr)
        {
            // Holds one more entry than there are properties, and that extra entry stays 0.
            // Callers only read indices below objProperties.Length. With a null reader every entry
            // stays 0, not -1.
            int[] arrOrdinals = new int[objProperties.Length + 1];
            if (dr != null)
            {
                for (int i = 0; i <= objProperties.Length - 1; i++)
                {
                    //Set the default value so it will not attemp to set the value on the object if 
                    //no column exists in the datareader for that property
                    arrOrdinals[i] = -1;
                    // GetOrdinal throws for an unknown column. The empty catch leaves the -1 set
                    // just above.
                    try
                    {
                        //Try to retrieve the ordindal, will throw an exception if the column doesn't exist
                        arrOrdinals[i] = dr.GetOrdinal(objProperties[i].Name);
                    }
                    catch
                    { }
                }
            }
            return arrOrdinals;
        }
        #endregion
        #region SetPropertyValue
        /// <summary>
        /// Conversion and assignment failures are only written to debug output. The property then
        /// keeps its previous value and loading goes on with the next property.
        /// </summary>
        private static void SetPropertyValue(object target, PropertyInfo p, object pValue)
        {
            Type type = p.PropertyType;
            // Enums are parsed from the value's text, so both a name such as "Active" and a
            // numeric string such as "2" are accepted.
            if (type.IsEnum)
            {
                // A text that names no member is logged like a failed conversion below.
                try
                {
                    pValue = Enum.Parse(type, pValue.ToString());
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(type.Name + "." + p.Name + " : " + ex.Message);
                }
            }
            else if (pValue.GetType() != p.PropertyType)
            {
                // If ChangeType fails, the unconverted value is still passed to SetValue below.
                try
                {
                    pValue = Convert.ChangeType(pValue, type);
                }
                catch(Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine(type.Name + "." + p.Name + " : " + ex.Message);
                }
            }
            // A failed SetValue is logged and swallowed, so one bad column never stops the whole
            // object from loading.
            try
            {
                p.SetValue(target, pValue, null);
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine(type.Name + "." + p.Name + " : " + e.Message);
            }
        }
        #endregion
        #region DoLoadObject
        /// <summary>
        /// Load one object from the current record of a IDataReader.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="dr"></param>
        /// <param name="ps"></param>
        /// <param name="arrOrdinals"></param>
        private static void DoLoadObject(object obj, IDataReader dr, PropertyInfo[] ps, int[] arrOrdinals)
        {
            for (int i = 0; i < ps.Length; i++)
            {
                PropertyInfo p = ps[i];
                object val = Null.GetNull(p);
                if (arrOrdinals[i] == -1)
                {
                    //No matching column in the data reader
                    continue;
                }
                // Reads the column twice. The value is only replaced when it is not DBNull.
                if (dr.GetValue(arrOrdinals[i]) != DBNull.Value)
                    val = dr.GetValue(arrOrdinals[i]);


                SetPropertyValue(obj, p, val);

            }
        }
        #endregion
        #region LoadObject
        /// <summary>
        /// Fills obj from the reader's current row. It does not call Read, so the caller must have
        /// positioned the reader.
        /// </summary>
        private static void LoadObjectHelper(IDataReader reader, object obj)
        {
            ReflectionInfo ri = ReflectionInfo.GetInstance(obj.GetType());
            PropertyInfo[] objProperties = ri.SetterProperties;

            // A type without settable properties leaves obj untouched.
            if (objProperties != null && objProperties.Length > 0)
            {
                int[] arrOrdinals = GetOrdinals(objProperties, reader);
                if (arrOrdinals != null && arrOrdinals.Length > 0)
                    DoLoadObject(obj, reader, objProperties, arrOrdinals);
            }
        }
        #endregion
        #region PopulateObjectByManaged
        /// <summary>
        /// Useful in ActiveRecord.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objType"></param>
        /// <param name="isManageRead"></param>
        /// <param name="isAutoClose"></param>
        /// <returns></returns>
        public static object PopulateObjectByManaged(IDataReader reader, Type objType, bool isManageRead, bool isAutoClose)
        {
            ArgumentValidation.CheckForNullReference(objType, "objType");
            ArgumentValidation.CheckForNullReference(reader, "reader");

            //initializaitn the object of type
            object obj = Activator.CreateInstance(objType, true);

            // With isManageRead the method advances the reader itself. An empty result then
            // returns null instead of an empty object.
            bool readSucceed;
            if (isManageRead)
            {
                readSucceed = false;
                if (reader.Read())
                    readSucceed = true;
            }
            else
                readSucceed = true;

            //load the reader to object
            if (readSucceed)
                LoadObjectHelper(reader, obj);
            else
                obj = null;

            //whether to close reader after loading.
            if (isAutoClose)
                CloseReader(ref reader);

            return obj;
        }

        /// <summary>
        /// Useful in ActiveRecord.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objType"></param>
        /// <param name="isManageRead"></param>
        /// <returns></returns>
        public static object PopulateObjectByManaged(IDataReader reader, Type objType, bool isManageRead)
        {
            // Always closes the reader after loading.
            return PopulateObjectByManaged(reader, objType, isManageRead, true);
        }

        /// <summary>
        /// Useful in ActiveRecord
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objType"></param>
        /// <returns></returns>
        public static object PopulateObjectByManaged(IDataReader reader, Type objType)
        {
            // Reads the first row itself and closes the reader afterwards.
            return PopulateObjectByManaged(reader, objType, true, true);
        }
        #endregion
        #region PopulateObject
        /// <summary>
        /// Creates an object of the given type from the current record of a IDataReader.
        /// </summary>
        /// <param name="reader">the reader</param>
        /// <param name="objType">the object type</param>
        /// <param name="closeReader">true:close reader after populated,otherwise.</param>
        /// <returns>an object of the given type.</returns>
        public static object PopulateObject(IDataReader reader, Type objType, bool closeReader)
        {
            ArgumentValidation.CheckForNullReference(objType, "objType");
            ArgumentValidation.CheckForNullReference(reader, "reader");

            //intialization the object
            object obj = Activator.CreateInstance(objType, true);

            // Uses the current row. The caller must already have called Read.
            LoadObjectHelper(reader, obj);

            //whether to close the reader after populated
            if (closeReader)
                CloseReader(ref reader);

            return obj;
        }

        public static object PopulateObject(IDataReader reader, Type objType)
        {
            return PopulateObject(reader, objType, true);
        }

        #endregion
        #region PopulateObjectSet
        /// <summary>
        /// populates a list from a IDataReader.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objType"></param>
        /// <returns></returns>
        public static IList PopulateObjectSet(IDataReader reader, Type objType)
        {
            IList lst = new ArrayList();
            FillObjectSet(lst, objType, ref reader, true);

            return lst;
        }

        /// <summary>
        /// populates a list from a IDataReader.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objType"></param>
        /// <returns></returns>
        public static IList PopulateObjectSet(Type objType, ref IDataReader reader)
        {
            IList lst = new ArrayList();
            FillObjectSet(lst, objType, ref reader, true);

            return lst;

        }

        /// <summary>
        /// populates a list from a IDataReader.
        /// </summary>
        /// <param name="objType"></param>
        /// <param name="reader"></param>
        /// <param name="closeReader"></param>
        /// <returns></returns>
        public static IList PopulateObjectSet(Type objType, ref IDataReader reader, bool closeReader)
        {
            IList lst = new ArrayList();
            FillObjectSet(lst, objType, ref reader, closeReader);

            return lst;

        }

        /// <summary>
        /// populates a list from a IDataReader.
        /// </summary>
        /// <param name="objType"></param>
        /// <param name="reader"></param>
        /// <param name="startRecord"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static IList PopulateObjectSet(Type objType, ref IDataReader reader,int startRecord ,int length)
        {
            IList lst = new ArrayList();
            FillObjectSet(lst,objType,ref reader,startRecord,length,true);

            return lst;
        }

        /// <summary>
        /// populates a list from a IDataReader.
        /// </summary>
        /// <param name="objType"></param>
        /// <param name="reader"></param>
        /// <param name="startRecord"></param>
        /// <param name="length"></param>
        /// <param name="closeReader"></param>
        /// <returns></returns>
        public static IList PopulateObjectSet(Type objType, ref IDataReader reader,int startRecord ,int length, bool closeReader)
        {
            IList lst = new ArrayList();
            FillObjectSet(lst,objType,ref reader,startRecord,length,closeReader);

            return lst;
        }

        /// <summary>
        /// populates an array from a IDataReader.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objType"></param>
        /// <param name="closeReader"></param>
        /// <returns></returns>
        public static Array PopulateObjectArray(IDataReader reader, Type objType, bool closeReader)
        {
            ArgumentValidation.CheckForNullReference(reader, "reader");
            ArgumentValidation.CheckForNullReference(objType, "objType");

            IList lst = new ArrayList();
            FillObjectSet(lst, objType, ref reader, closeReader);

            return DataHelper.CreateReturnArray(objType, lst);
        }

        /// <summary>
        /// populates an array from a IDataReader.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="objType"></param>
        /// <returns></returns>
        public static Array PopulateObjectArray(IDataReader reader, Type objType)
        {
            return PopulateObjectArray(reader, objType, true);
        }
        #endregion
        #region FillObjectSet
        /// <summary>
        /// fill a objects to a existed list from a IDataReader
        /// </summary>
        /// <param name="list"></param>
        /// <param name="objType"></param>
        /// <param name="reader"></param>
        public static void FillObjectSet(IList list, Type objType, ref IDataReader reader)
        {
            FillObjectSet(list, objType, ref reader, true);
        }

        /// <summary>
        /// fill a objects to a existed list from a IDataReader
        /// </summary>
        /// <param name="list"></param>
        /// <param name="objType"></param>
        /// <param name="reader"></param>
        /// <param name="closeReader"></param>
        public static void FillObjectSet(IList list, Type objType, ref IDataReader reader, bool closeReader)
        {
            // A null reader leaves the list unchanged.
            if (reader == null) return;

            try
            {
                // Obtain the Reflection information for the Type
                ReflectionInfo ri = ReflectionInfo.GetInstance(objType);
                //Get the public properties
                PropertyInfo[] objProperties = ri.SetterProperties;
                // The early returns and any failure still close the reader below when closeReader
                // is true.
                if (objProperties == null || objProperties.Length < 1) return;

                //Load ordinals
                int[] arrOrdinals = GetOrdinals(objProperties, reader);
                if (arrOrdinals == null || arrOrdinals.Length < 1) return;

                object obj;
                // Each row gets a new instance created with a nonpublic constructor allowed. The list
                // is appended to, never cleared.
                while (reader.Read()) // do load
                {
                    obj = Activator.CreateInstance(objType, true);
                    DoLoadObject(obj, reader, objProperties, arrOrdinals);
                    list.Add(obj);
                }
            }
            finally
            {
                //Close reader
                if (closeReader)
                    CloseReader(ref reader);
            }
        }

        /// <summary>
        /// fill a objects to a existed list from a IDataReader
        /// </summary>
        /// <param name="list"></param>
        /// <param name="objType"></param>
        /// <param name="reader"></param>
        /// <param name="startRecord"></param>
        /// <param name="length"></param>
        public static void FillObjectSet(IList list, Type objType, ref IDataReader reader, int startRecord, int length)
        {
            FillObjectSet(list, objType, ref reader, startRecord, length, true);
        }

        /// <summary>
        /// fill a objects to a existed list from a IDataReader
        /// </summary>
        /// <param name="list"></param>
        /// <param name="objType"></param>
        /// <param name="reader"></param>
        /// <param name="startRecord"></param>
        /// <param name="length"></param>
        /// <param name="closeReader"></param>
        public static void FillObjectSet(IList list, Type objType, ref IDataReader reader, int startRecord, int length, bool closeReader)
        {
            if (reader == null) return;

            try
            {
                // Obtain the Reflection information for the Type
                ReflectionInfo ri = ReflectionInfo.GetInstance(objType);
                //Get the public properties
                PropertyInfo[] objProperties = ri.SetterProperties;
                if (objProperties == null || objProperties.Length < 1) return;

                //Load ordinals
                int[] arrOrdinals = GetOrdinals(objProperties, reader);
                if (arrOrdinals == null || arrOrdinals.Length < 1) return;


                //do the load
                int index = -1;
                int end = startRecord + length;
                while (reader.Read())
                {
                    index++;
                    if (index < startRecord) continue;
                    // Stops reading as soon as the window is full, leaving any later rows unread.
                    if (index >= end) break;

                    object obj = Activator.CreateInstance(objType, true);
                    DoLoadObject(obj, reader, objProperties, arrOrdinals);
                    list.Add(obj);
                }
            }
            finally
            {
                //Close reader
                if (closeReader)
                    CloseReader(ref reader);
            }
        }
        #endregion
        #region FillObject
        /// <summary>
        /// Load a IDataReader'current object into a existed object.
        /// </summary>
        /// <param name="reader">the IDataReader from which get information.</param>
        /// <param name="obj">a existed object.</param>
        public static void FillObject(IDataReader reader, object obj)
        {
            FillObject(reader, obj, true);
        }

        /// <summary>
        /// Load a IDataReader'current object into a existed object.
        /// </summary>
        /// <param name="reader">the IDataReader from which get information.</param>
        /// <param name="obj">a existed object.</param>
        /// <param name="closeReader">true:close the IDataReader after load.</param>
        public static void FillObject(IDataReader reader, object obj, bool closeReader)
        {
            // A null reader is ignored here, but a null obj throws.
            if (reader == null) return;
            ArgumentValidation.CheckForNullReference(obj, "obj");

            LoadObjectHelper(reader, obj);

            if (closeReader)
                CloseReader(ref reader);
        }
        #endregion
        #region Serialize
        /// <summary>
        /// Serializes an object to xml.
        /// </summary>
        /// <param name="objObject">the object to serialize.</param>
        /// <returns></returns>
        public static XmlDocument Serialize(object objObject)
        {
            //1.Serialize object to text with XmlSerialization.
            XmlSerializer x = new XmlSerializer(objObject.GetType());
            // Step 1 produces the XmlSerializer text form. The type must therefore be serializable
            // by XmlSerializer, which usually means public with a parameterless constructor.
            StringBuilder sb = new StringBuilder();
            TextWriter io = new StringWriter(sb);
            x.Serialize(io, objObject);

            //2.Serialzize text to Xml with DataSet object.
            StringReader sr = new StringReader(io.ToString());
            // Step 2 passes the text through a DataSet. The result is the DataSet's view of the
            // XML, which can differ from the serializer's own output.
            DataSet ds = new DataSet();
            ds.ReadXml(sr);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(ds.GetXml());

            return doc;
        }
        #endregion
        #region Others
        /// <summary>
        /// Creates a copy of an object, cloning the property values that are cloneable.
        /// </summary>
        /// <param name="ObjectToClone">The object to be cloned.</param>
        /// <returns>New object.</returns>
        public static object CloneObject(object ObjectToClone)
        {
            object clonedObject = null;
            try
            {
                // Needs a public parameterless constructor. Only settable properties are copied.
                clonedObject = Activator.CreateInstance(ObjectToClone.GetType(), null);
                ReflectionInfo reflection = ReflectionInfo.GetInstance(ObjectToClone.GetType());
                PropertyInfo[] objProperties = reflection.SetterProperties;
                Type interfaceType; //System.ICloneable
                foreach (PropertyInfo p in objProperties)
                {
                    // Cloneable property values are cloned. All other values are copied by
                    // reference.
                    interfaceType = p.PropertyType.GetInterface("ICloneable", true);
                    if (interfaceType != null)
                    {
                        ICloneable ItemValue = (ICloneable)p.GetValue(ObjectToClone, null);
                        p.SetValue(clonedObject, ItemValue == null ? null : ItemValue.Clone(), null);
                    }
                    else p.SetValue(clonedObject, p.GetValue(ObjectToClone, null), null);

                    //array
                    interfaceType = p.PropertyType.GetInterface("IEnumerable", true);
                    // Collections also get per-element cloning. This works on the collection
                    // already assigned to the copy; a null collection has nothing to clone.
                    if (interfaceType != null && p.GetValue(ObjectToClone, null) != null)
                    {
                        IEnumerable enumerableValue = (IEnumerable)p.GetValue(ObjectToClone, null);
                        Type IListType = p.PropertyType.GetInterface("IList", true);
                        Type IDictionaryType = p.PropertyType.GetInterface("IDictionary", true);
                        int i = 0;
                        if (IListType != null)
                        {
                            // Elements are written back by position into the copy's list.
                            // Non-cloneable elements stay as they are. A list that is not
                            // cloneable itself was copied by reference, so the copy gets its own.
                            IList iList = (IList)p.GetValue(clonedObject, null);
                            if (iList == enumerableValue)
                            {
                                iList = (IList)Activator.CreateInstance(iList.GetType());
                                foreach (Object element in enumerableValue) iList.Add(element);
                                p.SetValue(clonedObject, iList, null);
                            }
                            foreach (Object element in enumerableValue)
                            {
                                interfaceType = element.GetType().GetInterface("ICloneable", true);
                                if (interfaceType != null)
                                {
                                    ICloneable subItem = (ICloneable)element;
                                    iList[i] = subItem.Clone();
                                }
                                i++;
                            }
                        }
                        else if (IDictionaryType != null)
                        {
                            IDictionary iDictionary = (IDictionary)p.GetValue(clonedObject, null);
                            if (iDictionary == enumerableValue)
                            {
                                iDictionary = (IDictionary)Activator.CreateInstance(iDictionary.GetType());
                                foreach (DictionaryEntry element in (IDictionary)enumerableValue) iDictionary.Add(element.Key, element.Value);
                                p.SetValue(clonedObject, iDictionary, null);
                            }
                            i = 0;
                            // Read through IDictionary, whose entries are DictionaryEntry for generic
                            // dictionaries too.
                            foreach (DictionaryEntry element in (IDictionary)enumerableValue)
                            {
                                interfaceType = element.Value.GetType().GetInterface("ICloneable", true);
                                if (interfaceType != null)
                                {
                                    ICloneable subItem = (ICloneable)element.Value;
                                    // Only dictionary values are cloned. Keys are shared between
                                    // the original and the copy.
                                    iDictionary[element.Key] = subItem.Clone();
                                }
                                i++;
                            }
                        }
                    }

                }
                return clonedObject;
            }
            catch (Exception ex)
            {
                // Rethrowing with "throw ex" resets the stack trace to this method.
                throw ex;
            }
        }

        /// <summary>
        /// initializes a object which the Object's properties value is null.
        /// </summary>
        /// <param name="obj"></param>
        public static void InitializeObject(object obj)
        {
            ArgumentValidation.CheckForNullReference(obj, "obj");

            ReflectionInfo ri = ReflectionInfo.GetInstance(obj.GetType());
            PropertyInfo[] objProperties = ri.SetterProperties;
            if (objProperties != null && objProperties.Length > 0)
            {
                object nullValue;
                foreach (PropertyInfo p in objProperties)
                {
                    nullValue = Null.GetNull(p.PropertyType);
                    p.SetValue(obj, nullValue, null);
                }
            }

        }

        /// <summary>
        /// initializes a object which the Object's properties value is null.
        /// </summary>
        /// <param name="objType"></param>
        /// <returns></returns>
        public static object NewAndInitializeObject(Type objType)
        {
            ArgumentValidation.CheckForNullReference(objType, "objType");

            // Needs a public parameterless constructor.
            object obj = Activator.CreateInstance(objType, null);

            InitializeObject(obj);

            return obj;
        }

        public static void Update()
        { 
            
        }
        #endregion
    }
}
