/*
 * Closes the generic MonoBehaviourSingleton over itself, adding no members.
 */
using UnityEngine;

namespace Utils
{
	public class SingletonEnforcer : MonoBehaviourSingleton<SingletonEnforcer> {}
}
