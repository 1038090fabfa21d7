using UnityEngine;

// A bullet type.
public class Bullet : Object
{
}
