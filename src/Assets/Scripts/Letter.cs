using UnityEngine;

public class Letter
{
    public int Id;
    public string Character;
    public Transform Transform;

    public Letter(int id, Transform transform)
    {
        Id = id;
        Transform = transform;
    }

    // The world point that LetterInput passes for this letter
    public Vector3 Position
    {
        get { return Camera.main.ScreenToWorldPoint(Transform.position); }
    }
}
