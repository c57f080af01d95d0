using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The parts a dead snail can fling, by item id ("shell" for the plain shell). A part whose id
/// has no art gets a plain stand-in part of that name, so every part still flies.
/// </summary>
public class FlingableList : MonoBehaviour
{
	[SerializeField]
	private List<Flingable> _flingables = new List<Flingable>();

	public Flingable Get(string id)
	{
		foreach (Flingable flingable in _flingables)
		{
			if (flingable != null && flingable.name == id)
			{
				return flingable;
			}
		}

		Debug.LogWarningFormat("{0} has no flingable part for {1}; using a plain part", name, id);
		GameObject part = new GameObject(id);
		part.transform.SetParent(transform, false);
		part.SetActive(false);
		Flingable plain = part.AddComponent<Flingable>();
		_flingables.Add(plain);
		return plain;
	}
}
