// A plain stand-in for the Unity engine: the objects of a scene, with only the members that the game calls.
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		/// <summary>Copies a GameObject (its name and tag) into the scene at that position.</summary>
		public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
		{
			GameObject copy = new GameObject(original.name) { tag = original.tag };
			copy.transform.position = position;
			Engine.sceneObjects.Add(copy);
			return copy;
		}

		/// <summary>Removes the object at the end of the frame, or once t seconds of frame time have passed.</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (obj)
			{
				Engine.destroys.Add((obj, Engine.time + t));
			}
		}

		public static implicit operator bool(Object exists)
		{
			return exists != null && !exists.destroyed;
		}
	}

	/// <summary>Made with new, it stands for a prefab asset: it is not in the scene until it is instantiated.</summary>
	public class GameObject : Object
	{
		public string tag = "Untagged";
		public readonly Transform transform;

		public GameObject(string name = "New Game Object")
		{
			this.name = name;
			transform = new Transform { gameObject = this };
		}

		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T script = new T { gameObject = this };
			Engine.scripts.Add(script);
			return script;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.sceneObjects.Where(o => o.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
	}

	public class MonoBehaviour : Component
	{
		/// <summary>Runs the coroutine at once to its first yield; the engine loop resumes it when it is due.</summary>
		public void StartCoroutine(IEnumerator routine)
		{
			Engine.Resume(routine);
		}
	}

	public class Transform
	{
		public Vector3 position;
		public GameObject gameObject { get; internal set; }

		public void Translate(Vector3 translation)
		{
			position = new Vector3(position.x + translation.x, position.y + translation.y, position.z + translation.z);
		}
	}
}
