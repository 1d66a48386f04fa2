/*
 * Strategy hook that Projectile runs on every 2D trigger entry, before its entity checks.
 */
using UnityEngine;
public interface IOnCollide
{
    void OnCollide(Collider2D other);
}
