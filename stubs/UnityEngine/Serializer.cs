// Stand-in for Unity's serializer as Instantiate and AddComponent use it: serialized fields, deep copies of a
// hierarchy with references inside it re-pointed at the copies, empty instances for null serialized fields. Own code.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    //a field value that is copied as a fresh instance of its own (NetworkVariable, UnityEvent)
    internal interface ICopiedValue
    {
        object copy();
    }

    internal static class Serializer
    {
        const BindingFlags instance_fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        static IEnumerable<FieldInfo> fields(System.Type type)
        {
            for (System.Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(instance_fields))
                    yield return field;
        }

        //the fields Unity would serialize on a script, a ScriptableObject or a [Serializable] class
        static IEnumerable<FieldInfo> serialized_fields(System.Type type) =>
            fields(type).Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                && f.DeclaringType.Assembly != engine && serializable(f.FieldType));

        static bool serializable(System.Type type)
        {
            // Arrays and lists recurse on their element type, so jagged arrays and lists of lists
            // pass here, unlike Unity, which serializes neither.
            if (type.IsArray) return serializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return serializable(type.GetGenericArguments()[0]);
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (typeof(ICopiedValue).IsAssignableFrom(type)) return true;
            // A struct counts only when it comes from the engine assembly, so a custom
            // [Serializable] struct is skipped here, unlike Unity, which serializes it.
            if (type.IsValueType) return type.Assembly == engine;
            return type.IsDefined(typeof(System.SerializableAttribute), false) && !type.IsGenericType && type.Assembly != typeof(object).Assembly;
        }

        public static void fill_defaults(object target, int depth = 0)
        {
            if (depth > 7) return;
            foreach (FieldInfo field in serialized_fields(target.GetType()))
            {
                if (field.GetValue(target) != null) continue;
                System.Type type = field.FieldType;
                if (type == typeof(string)) field.SetValue(target, "");
                else if (type.IsArray) field.SetValue(target, System.Array.CreateInstance(type.GetElementType(), 0));
                else if (!typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !type.IsValueType)
                {
                    object value = System.Activator.CreateInstance(type, true);
                    if (!(value is IList) && !(value is ICopiedValue)) fill_defaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        public static T instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Runner.begin_build();
            GameObject copy = clone(source, map);
            copy.name = source.name + "(Clone)";
            copy.prefab = false;
            if (position.HasValue) copy.transform.position = position.Value;
            if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            foreach (var pair in map.ToList())
                if (pair.Key is Component && !(pair.Key is Transform)) copy_fields(pair.Key, pair.Value, map);
            Runner.end_build();
            return original is GameObject ? (T)(object)copy : (T)map[original];
        }

        static GameObject clone(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(true) { name = source.name, tag = source.tag, layer = source.layer, active_self = source.active_self };
            map[source] = copy;
            foreach (Component component in source.components.Where(c => !c.destroyed))
            {
                Component twin = copy.add((Component)System.Activator.CreateInstance(component.GetType(), true));
                map[component] = twin;
                if (component is Transform t)
                {
                    copy.transform = (Transform)twin;
                    copy.transform.localPosition = t.localPosition;
                    copy.transform.localRotation = t.localRotation;
                    copy.transform.localScale = t.localScale;
                }
                else Runner.added(twin);
            }
            Runner.register(copy);
            foreach (Transform child in source.transform.children.ToList())
                clone(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void copy_fields(object source, object target, Dictionary<object, object> map)
        {
            bool built_in = source.GetType().Assembly == engine;
            IEnumerable<FieldInfo> to_copy = built_in
                ? fields(source.GetType()).Where(f => f.DeclaringType != typeof(Object) && f.DeclaringType != typeof(Component) && f.DeclaringType != typeof(MonoBehaviour))
                : serialized_fields(source.GetType());
            foreach (FieldInfo field in to_copy)
                field.SetValue(target, copy_value(field.GetValue(source), map));
        }

        static object copy_value(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out object twin) ? twin : o;
                case string _: return value;
                case ICopiedValue copied: return copied.copy();
                case System.Array array:
                    System.Array new_array = System.Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) new_array.SetValue(copy_value(array.GetValue(i), map), i);
                    return new_array;
                case IList list:
                    IList new_list = (IList)System.Activator.CreateInstance(list.GetType());
                    foreach (object item in list) new_list.Add(copy_value(item, map));
                    return new_list;
                case IDictionary dictionary:
                    IDictionary new_dictionary = (IDictionary)System.Activator.CreateInstance(dictionary.GetType());
                    foreach (DictionaryEntry entry in dictionary) new_dictionary[entry.Key] = copy_value(entry.Value, map);
                    return new_dictionary;
            }
            System.Type type = value.GetType();
            if (type.IsValueType || !type.IsDefined(typeof(System.SerializableAttribute), false) || type.Assembly == typeof(object).Assembly) return value;
            object new_value = System.Activator.CreateInstance(type, true);
            copy_fields(value, new_value, map);
            return new_value;
        }
    }
}
