/*
 * Loads the course's holes from a JSON text resource at startup and builds an empty GameObject
 * marker for each tee, pin, green-marker flag and overview point, each keyed by its
 * slash-separated path. Other scripts reach it through the static Instance. They look holes up by
 * number, fetch markers by path, find the tee, pin or green marker nearest a position, and map
 * world positions onto a hole's map rectangle. FlatDirection and FlatDistance work in the x–z
 * ground plane only and ignore height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CourseManager : MonoBehaviour
{
    /// <summary>
    /// Corner of a hole's map rectangle in world x and z; GetCourseNormPos maps positions between
    /// the two corners to 0..1.
    /// </summary>
    [Serializable]
    public class MapCorner
    {
        public float x;
        public float z;
    }

    /// <summary>
    /// One hole as read from the Holes JSON; the field names must match the JSON keys for
    /// JsonUtility to fill them.
    /// </summary>
    [Serializable]
    public class HoleData
    {
        public int number;
        public int par;
        public int yards;
        public Vector3 tee;
        public Vector3 pin;
        public MapCorner mapBottomLeft;
        public MapCorner mapTopRight;
    }

    /// <summary>
    /// JsonUtility cannot read a bare JSON array, so the holes arrive wrapped in an object with a
    /// holes field.
    /// </summary>
    [Serializable]
    public class HoleList
    {
        public HoleData[] holes;
    }

    // The green markers lie 24 and 50 feet (8 and 16.7 yards) from the pin.
    public const float GreenMarkerNearYards = 8f;
    public const float GreenMarkerFarYards = 50f / 3f;

    /// <summary>
    /// Overview markers by their path, one per hole, filled in BuildHole.
    /// </summary>
    public Dictionary<string, Transform> courseNormPosLis = new Dictionary<string, Transform>();
    public HoleData[] _Holes = new HoleData[0];
    /// <summary>
    /// Every marker built by AddMarker, keyed by its full path; GetMarker and GetNearestMarker
    /// search it.
    /// </summary>
    private Dictionary<string, Transform> _Markers = new Dictionary<string, Transform>();

    private static CourseManager instance;

    /// <summary>
    /// Falls back to searching the scene when read before Awake has run.
    /// </summary>
    public static CourseManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CourseManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        TextAsset asset = Resources.Load<TextAsset>("Holes");
        // Awake needs a text asset named Holes under a Resources folder holding an object with a
        // holes array; all markers are built here, once.
        _Holes = JsonUtility.FromJson<HoleList>(asset.text).holes;
        foreach (HoleData hole in _Holes)
        {
            BuildHole(hole);
        }
        Debug.Log("CourseManager loaded " + _Holes.Length + " holes");
    }

    private void BuildHole(HoleData hole)
    {
        string prefix = "H" + hole.number;
        AddMarker(prefix + "-Tee", null, hole.tee);
        Transform pinFlag = AddMarker(prefix + "-PinFlag", null, hole.pin);
        // The GreenMarkers node sits at the pin and only groups the four flags; its key carries
        // the pin flag's path, so GetMarker needs the full path.
        Transform greenMarkers = AddMarker(prefix + "-PinFlag/GreenMarkers", pinFlag, hole.pin);

        // Flag-1 lies toward the tee, then a quarter turn each around the pin.
        Vector3 front = FlatDirection(hole.pin, hole.tee);
        // front points from the pin toward the tee, and side is front turned a quarter turn in the
        // ground plane, (x, z) to (z, -x). With front (0, 0, 1), side is (1, 0, 0), so directions
        // holds four unit vectors 90 degrees apart.
        Vector3 side = new Vector3(front.z, 0f, -front.x);
        Vector3[] directions = { front, side, -front, -side };
        for (int k = 1; k <= 4; k++)
        {
            string flagPath = prefix + "-PinFlag/GreenMarkers/Flag-" + k;
            Transform flag = AddMarker(flagPath, greenMarkers, hole.pin);
            // Each flag gets a far and a near marker along its direction: with the pin at the
            // origin and front (0, 0, 1), Flag-1's markers sit at z = 16.7 and z = 8.
            AddMarker(flagPath + "/green-50-" + k, flag, hole.pin + directions[k - 1] * GreenMarkerFarYards);
            AddMarker(flagPath + "/green-24-" + k, flag, hole.pin + directions[k - 1] * GreenMarkerNearYards);
        }

        // The overview marker sits at the pin and is also listed in courseNormPosLis under its
        // path.
        courseNormPosLis[prefix + "-Overview-Hole"] = AddMarker(prefix + "-Overview-Hole", null, hole.pin);
    }

    private Transform AddMarker(string path, Transform parent, Vector3 position)
    {
        // The GameObject takes the last path segment as its name (green-24-1 for
        // ".../Flag-1/green-24-1"), while the lookup key keeps the whole path.
        GameObject marker = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        if (parent != null)
        {
            marker.transform.SetParent(parent);
        }
        marker.transform.position = position;
        // A later marker with the same path replaces the earlier one in the lookup.
        _Markers[path] = marker.transform;
        return marker.transform;
    }

    /// <summary>A course object by its path, e.g. "H1-PinFlag/GreenMarkers/Flag-1/green-24-1".</summary>
    public Transform GetMarker(string path)
    {
        Transform marker;
        // Null for an unknown path.
        return _Markers.TryGetValue(path, out marker) ? marker : null;
    }

    public static Vector3 FlatDirection(Vector3 from, Vector3 to)
    {
        Vector3 direction = new Vector3(to.x - from.x, 0f, to.z - from.z);
        // Unit vector from from to to with height dropped; when the two points coincide in x and z
        // it returns (0, 0, 1) instead of dividing by zero.
        return direction.magnitude > 0f ? direction / direction.magnitude : new Vector3(0f, 0f, 1f);
    }

    public static float FlatDistance(Vector3 a, Vector3 b)
    {
        // Distance in the ground plane only: from (0, 0, 0) to (3, 10, 4) it is 5.
        return new Vector3(a.x - b.x, 0f, a.z - b.z).magnitude;
    }

    public HoleData GetHole(int hole)
    {
        // Linear search where the first hole with the number wins; null, with a log line, means no
        // such hole.
        foreach (HoleData data in _Holes)
        {
            if (data.number == hole)
            {
                return data;
            }
        }
        Debug.Log("CourseManager has no hole " + hole);
        return null;
    }

    public Vector2 GetCourseNormPos(int hole, Vector3 worldPos)
    {
        HoleData data = GetHole(hole);
        if (data == null)
        {
            // An unknown hole maps to the bottom left corner (0, 0).
            return new Vector2(0f, 0f);
        }
        // The position inside the map rectangle comes out as 0..1 on each axis, clamped at the
        // edges. With corners (0, 0) and (200, 400), x = 50 and z = 100 give (0.25, 0.25), and a
        // point past the top right gives (1, 1).
        float width = data.mapTopRight.x - data.mapBottomLeft.x;
        float depth = data.mapTopRight.z - data.mapBottomLeft.z;
        return new Vector2(
            Mathf.Clamp01((worldPos.x - data.mapBottomLeft.x) / width),
            Mathf.Clamp01((worldPos.z - data.mapBottomLeft.z) / depth));
    }

    public Vector2 GetCourseTeeNormPos(int hole)
    {
        HoleData data = GetHole(hole);
        return data == null ? new Vector2(0f, 0f) : GetCourseNormPos(hole, data.tee);
    }

    /// <summary>The path (as GameObject.Find takes it) of the hole's course object nearest to a world position.</summary>
    public string GetNearestMarker(int hole, Vector3 worldPos)
    {
        // The dash keeps hole 1 from matching hole 10's keys; when no marker of the hole is found,
        // the tee path is returned.
        string prefix = "H" + hole + "-";
        string nearest = prefix + "Tee";
        float best = float.MaxValue;
        foreach (KeyValuePair<string, Transform> marker in _Markers)
        {
            // Only tees, pin flags and green-24/green-50 markers count; the GreenMarkers group,
            // the Flag-k nodes and the overview marker are skipped.
            bool isSpot = marker.Key.EndsWith("-Tee") || marker.Key.EndsWith("-PinFlag") || marker.Key.Contains("/green-");
            if (marker.Key.StartsWith(prefix) && isSpot)
            {
                float distance = FlatDistance(marker.Value.position, worldPos);
                // Strict less-than keeps the first of equally near markers in the dictionary's
                // enumeration order.
                if (distance < best)
                {
                    best = distance;
                    nearest = marker.Key;
                }
            }
        }
        return nearest;
    }
}
