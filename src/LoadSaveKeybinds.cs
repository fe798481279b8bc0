/*
 * Stores the bindings table in KeyBindSave.dat under Application.persistentDataPath with
 * BinaryFormatter. Save and Reset overwrite the file. Load reads it through a binder that limits
 * the types the stream may name, and replaces the caller's table only when the file exists.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class LoadSaveKeybinds : MonoBehaviour
{
    private sealed class KeyBindSaveBinder : SerializationBinder
    {
        /// <summary>
        /// Tries the full assembly name, then the bare name, which drops version details. A type
        /// that is not found or not allowed throws SerializationException out of Load.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName, false);
            if (type == null)
            {
                type = Type.GetType(typeName + ", " + new AssemblyName(assemblyName).Name, false);
            }
            if (type != null && IsAllowed(type))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in key bind save: " + typeName);
        }

        /// <summary>
        /// Arrays are judged by element type and generics by every argument recursively, and the
        /// type itself must pass too. Example: List&lt;string&gt;[] passes (namespace
        /// System.Collections.Generic, argument string); any delegate fails.
        /// </summary>
        private static bool IsAllowed(Type type)
        {
            while (type.IsArray)
            {
                type = type.GetElementType();
            }
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            if (type.IsGenericType)
            {
                foreach (Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }
            }
            return type.Assembly == typeof(KeyBindActions).Assembly
                || type.IsPrimitive
                || type.IsEnum
                || type == typeof(string)
                || type.Namespace == "System.Collections.Generic";
        }
    }

    public static void Save(KeyBindActions keyBindData)
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/KeyBindSave.dat");
        bf.Serialize(file, keyBindData);
        file.Close();
    }

    public static void Load(ref KeyBindActions keyBindData)
    {
        if (File.Exists(Application.persistentDataPath + "/KeyBindSave.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new KeyBindSaveBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/KeyBindSave.dat", FileMode.Open);

            keyBindData = (KeyBindActions)bf.Deserialize(file);
            file.Close();
        }
    }

    public static void Reset()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/KeyBindSave.dat");
        // A default-constructed table, so the next Load restores defaults.
        bf.Serialize(file, new KeyBindActions());
        file.Close();
    }
}
