using UnityEngine;

/// <summary>
/// Identifies a networked object: its id, its name and the GameObject it belongs to.
/// </summary>
public class Identification
{
    public int Id { get; private set; }
    public string Name { get; private set; }
    public GameObject OwnerGameObject { get; private set; }

    public Identification(int id, string name, GameObject gameObject)
    {
        Id = id;
        Name = name;
        OwnerGameObject = gameObject;
    }
}
