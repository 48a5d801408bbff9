/*
 * Saves and loads binary-serialized objects as files named fileName plus .gd under Unity's
 * persistent data path. SaveData overwrites or creates the file. LoadData passes deserialization
 * through FieldTypesBinder, limited to the requested type and the types reachable through its
 * fields. Both methods log to UILogView, catch exceptions without rethrowing, and force a garbage
 * collection afterwards. LoadData returns null when the file is missing or reading fails, so
 * callers must check before casting.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class StorageHelper
{
	public static void SaveData<T> (string fileName, object data)
	{
		try {
			BinaryFormatter bf = new BinaryFormatter ();
			string dataPath = Application.persistentDataPath + "/" + fileName + ".gd";
			if (File.Exists (dataPath)) {
				using (FileStream file = File.Open(dataPath, FileMode.Create)) {// try to open existing or create new
					// Casting to T throws if data is not a T; the catch block logs it and nothing
					// is rethrown.
					bf.Serialize (file, (T)data);
					file.Close ();

					UILogView.Log ("SaveData: Done: " + fileName + " " + DateTime.Now + "\n" + dataPath);
				}
			} else {
				using (FileStream file = File.Create(dataPath)) {// try to open existing or create new
					bf.Serialize (file, (T)data);
					file.Close ();

					UILogView.Log ("SaveData: Done: " + fileName + "\n" + dataPath);
				}
			}
		} catch (Exception ex) {
			UILogView.LogError ("SaveData: Exception: " + fileName + " " + ex.Message);
		} finally {
			GC.Collect ();
			GC.WaitForPendingFinalizers ();
			GC.Collect ();
		}
	}

	public static object LoadData<T> (string fileName)
	{
		try {
			T data = default(T);

			string dataPath = Application.persistentDataPath + "/" + fileName + ".gd";

			if (File.Exists (dataPath)) {

				BinaryFormatter bf = new BinaryFormatter ();
				// Every type named in the stream goes through this binder, which throws for any
				// type outside T's field graph.
				bf.Binder = new FieldTypesBinder (typeof(T));
				using (FileStream file = File.Open(dataPath, FileMode.Open)) {// try to open existing
					data = (T)bf.Deserialize (file);
					file.Close ();

					UILogView.Log ("LoadData: Done: " + fileName);
				}

				return data;
			} else {
				UILogView.LogError ("LoadData: Done: " + fileName + " NOT found");

				// Null, not default(T), is returned, so even value-type callers receive null.
				return null;
			}
		} catch (Exception ex) {
			UILogView.LogError ("LoadData: Exception: " + fileName + " " + ex.Message);
			return null;
		} finally {
			GC.Collect ();
			GC.WaitForPendingFinalizers ();
			GC.Collect ();
		}
	}
}

/// <summary>
/// Binds only the types that the saved type's fields can hold, so a save file can't make the
/// formatter build any other object.
/// </summary>
class FieldTypesBinder : SerializationBinder
{
	HashSet<Type> types = new HashSet<Type> ();

	public FieldTypesBinder (Type type)
	{
		Add (type);
	}

	void Add (Type type)
	{
		// HashSet.Add returns false for a type already visited, which ends recursion on cyclic or
		// repeated field types.
		if (!types.Add (type))
			return;
		if (type.HasElementType)
			Add (type.GetElementType ());
		// DeclaredOnly combined with the walk up BaseType also collects private fields of base
		// classes.
		for (Type t = type; t != null; t = t.BaseType)
			foreach (FieldInfo field in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				Add (field.FieldType);
	}

	public override Type BindToType (string assemblyName, string typeName)
	{
		// If the name cannot be resolved, the null result is rejected the same way as a type
		// outside the set.
		Type type = Type.GetType (typeName + ", " + assemblyName);
		if (type == null || !types.Contains (type))
			throw new SerializationException ("Type not allowed: " + typeName);
		return type;
	}
}
