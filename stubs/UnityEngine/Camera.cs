// Stand-in for the Unity engine: the screen, an orthographic camera, rays and box colliders.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width = 600;
        public static int height = 900;
    }

    public class Camera : Component
    {
        /// <summary>Half the height of the view in world units.</summary>
        public float orthographicSize = 5;

        /// <summary>The active scene camera tagged MainCamera.</summary>
        public static Camera main { get { return Array.Find(GameObject.FindGameObjectsWithTag("MainCamera"), o => o.GetComponent<Camera>())?.GetComponent<Camera>(); } }
        public static Camera mainCamera { get { return main; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }

        public Ray ScreenPointToRay(Vector3 p) { return new Ray { origin = ScreenToWorldPoint(p), direction = new Vector3(0, 0, 1) }; }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public static class Physics
    {
        /// <summary>Hits the first active scene object whose box holds the ray's x and y.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            foreach (GameObject o in Host.objects)
            {
                BoxCollider box = o.GetComponent<BoxCollider>();
                Vector3 p = o.transform.position;
                if (o.activeInHierarchy && box && Math.Abs(ray.origin.x - p.x) <= box.size.x / 2 && Math.Abs(ray.origin.y - p.y) <= box.size.y / 2)
                {
                    hit.collider = box;
                    return true;
                }
            }
            return false;
        }
    }
}
