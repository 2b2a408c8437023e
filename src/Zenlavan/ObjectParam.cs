/*
 * Name-to-object store backed by a dictionary: Set adds or replaces an entry, Get returns null for
 * unknown names, and Objects exposes the live dictionary.
 */
#define UNITYDISABLED

using System.Collections.Generic;

namespace Zenlavan
{
	public class ObjectParam
	{
		protected Dictionary<string, object> _objects = new Dictionary<string, object>();

		public object Get(string name)
		{
			if(!_objects.ContainsKey(name))
			{
				return null;
			}
			return _objects[name];
		}
		public bool Exists(string name)
		{
			return _objects.ContainsKey(name);
		}
		public void Set(string name, object obj)
		{
			_objects[name] = obj;
		}

		public Dictionary<string, object> Objects
		{
			get
			{
				return _objects;
			}
		}
	}
}
