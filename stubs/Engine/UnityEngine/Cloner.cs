// Stand-in for UnityEngine (the Unity engine is not here): the copying behind Object.Instantiate. A
// GameObject is cloned with its children and components. A script's public and [SerializeField] fields are
// copied as Unity serializes them: references to objects inside the cloned tree point at the clone's,
// other engine objects are shared, arrays/List<T> and [Serializable] classes are copied, anything else
// keeps what the new script's constructor gave it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const int MaxDepth = 7;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject sourceRoot = original as GameObject;
			Component sourceComponent = original as Component;
			if (sourceComponent != null) sourceRoot = sourceComponent.m_gameObject;
			if (sourceRoot == null) return CloneAsset(original);

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<GameObject> clones = new List<GameObject>();
			GameObject rootClone = CloneTree(sourceRoot, null, map, clones);
			rootClone.name = sourceRoot.name + "(Clone)";

			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if (from == null) continue;
				Component to = (Component)pair.Value;
				to.CopyEngineStateFrom(from);
				if (!IsEngineType(from.GetType())) CopyFields(from, to, from.GetType(), map, 0);
			}

			Transform t = rootClone.transform;
			t.localPosition = position ?? sourceRoot.transform.position;
			t.localRotation = rotation ?? sourceRoot.transform.rotation;

			// The clone joins the scene: register it, then wake what is active, parents first.
			foreach (GameObject go in clones) Scene.Register(go);
			foreach (GameObject go in clones)
			{
				foreach (Component c in go.m_components.ToArray()) Scene.ComponentAdded(c);
			}

			return sourceComponent != null ? map[sourceComponent] : rootClone;
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> clones)
		{
			GameObject clone = new GameObject(source.name, true);
			clone.m_inert = false;
			clone.m_active = source.m_active;
			clone.tag = source.tag;
			clone.layer = source.layer;
			clone.hideFlags = source.hideFlags;
			map[source] = clone;
			map[source.transform] = clone.transform;
			clones.Add(clone);
			foreach (Component c in source.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				clone.AttachComponent(copy);
				map[c] = copy;
			}
			if (parent != null)
			{
				clone.transform.m_parent = parent;
				parent.m_children.Add(clone.transform);
			}
			foreach (Transform child in source.transform.m_children)
			{
				if (!child.m_gameObject.m_destroyed) CloneTree(child.m_gameObject, clone.transform, map, clones);
			}
			return clone;
		}

		// Textures, text assets and other engine objects: a shallow copy.
		private static Object CloneAsset(Object original)
		{
			MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
			// Only a member-by-member copy, so list and array fields stay shared with the
			// original; Unity's Instantiate of a ScriptableObject gives the copy its own
			// serialized collections.
			Object copy = (Object)memberwise.Invoke(original, null);
			copy.name = original.name + "(Clone)";
			return copy;
		}

		private static bool IsEngineType(Type t) { return t.Namespace == "UnityEngine"; }

		private static bool IsSerialized(FieldInfo f)
		{
#pragma warning disable SYSLIB0050
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
#pragma warning restore SYSLIB0050
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}

		private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(object) && !IsEngineType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					object value = f.GetValue(from);
					bool ok;
					object copy = CopyValue(value, f.FieldType, map, depth, out ok);
					if (ok) f.SetValue(to, copy);
				}
			}
		}

		// ok is false when Unity would not serialize the value (the clone keeps its own).
		private static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth, out bool ok)
		{
			ok = true;
			if (value == null) return null;
			Object obj = value as Object;
			if (obj != null)
			{
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Type type = value.GetType();
			if (type.IsPrimitive || type.IsEnum || value is string || value is decimal) return value;
			// Any struct is copied whole here, including a custom struct without [Serializable],
			// which Unity would not serialize and so would leave at the new script's own value.
			if (type.IsValueType) return value;
			if (depth >= MaxDepth) { ok = false; return null; }

			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Type element = type.GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					bool itemOk;
					object item = CopyValue(array.GetValue(i), element, map, depth + 1, out itemOk);
					if (itemOk) copy.SetValue(item, i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					bool itemOk;
					object itemCopy = CopyValue(item, element, map, depth + 1, out itemOk);
					copy.Add(itemOk ? itemCopy : null);
				}
				return copy;
			}
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type))
			{
				object copy;
				try { copy = Activator.CreateInstance(type, true); }
				catch (MissingMethodException) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
				CopyFields(value, copy, type, map, depth + 1);
				return copy;
			}
			ok = false;
			return null;
		}
	}
}
