/*
 * Gathers small static helpers for a Unity project: float and vector comparisons that ignore one
 * axis, random integers built from UnityEngine.Random, a generic dictionary that maps each key to
 * a list of values, and builders that add one fixed-key entry to a Hashtable. Each Hashtable
 * builder creates the table when given null and returns it, so calls can be nested to fill one
 * table. RemoveTweenRecursive walks a GameObject hierarchy depth-first and destroys every iTween
 * component it finds. The classes share no state, and each Multimap keeps its own dictionary.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class LsMath
{
    #region Public Method

    /// <summary>
    /// The test is strictly less-than, so a difference exactly equal to error counts as unequal;
    /// with the default, 1.00005 and 1.0 are equal but 1.0002 and 1.0 are not.
    /// </summary>
    public static bool IsEqual(float inR, float inL, float error = 0.0001f)
    {
        return Mathf.Abs(inR - inL) < error;
    }

    /// <summary>
    /// The tolerance is compared against the squared XY distance, not the distance itself, and z is
    /// ignored: for a difference of (0.005, 0.005, 9) the squared value is 0.00005, below the
    /// default 0.0001, so the points count as equal.
    /// </summary>
    public static bool IsEqualXY(Vector3 inR, Vector3 inL, float error = 0.0001f)
    {
        return DistanceSqr_XY(inR - inL) < error;
    }

    public static float DistanceSqr_XY(Vector3 inPoint)
    {
        // Vector3 is a struct passed by value, so zeroing z changes only the local copy, never the
        // caller's vector.
        inPoint.z = 0f;
        return Vector3.SqrMagnitude(inPoint);
    }

    /// <summary>
    /// Works like IsEqualXY but drops y instead of z, so error is again a squared tolerance, here
    /// on the XZ plane.
    /// </summary>
    public static bool IsEqualXZ(Vector3 inR, Vector3 inL, float error = 0.0001f)
    {
        return DistanceSqr_XZ(inR - inL) < error;
    }

    public static float DistanceSqr_XZ(Vector3 inPoint)
    {
        inPoint.y = 0f;
        return Vector3.SqrMagnitude(inPoint);
    }

    public static Vector3 RemoveFactorY(Vector3 inVector)
    {
        Vector3 temp = inVector;
        temp.y = 0f;
        return temp;
    }

    /// <summary>
    /// inLookAt is a direction, not a target position; the result turns the forward axis along it,
    /// with world up as the up hint.
    /// </summary>
    public static Quaternion QuaternionFromLookAt(Vector3 inLookAt)
    {
        return Quaternion.LookRotation(inLookAt, Vector3.up);
    }

    public static bool Random_BOOL()
    {
        // The int overload of Random.Range excludes its maximum, so this draws from 0 to
        // int.MaxValue - 1 and returns whether the draw is even.
        return UnityEngine.Random.Range(0, int.MaxValue) % 2 == 0;
    }

    public static int Random_RANGE(int minValue, int maxValue)
    {
        // Bounds given in reverse are swapped, so (7, 3) behaves like (3, 7).
        if (minValue > maxValue)//check value
        {
            int temp = maxValue;
            maxValue = minValue;
            minValue = temp;
        }



        // Both ends are inclusive: for 3 and 7 the span is (7 + 1) - 3 = 5, the draw modulo 5
        // gives 0 to 4, and adding 3 yields 3 to 7. Equal bounds give a span of 1 and always
        // return minValue.
        return UnityEngine.Random.Range(0, int.MaxValue) % ((maxValue + 1) - minValue) + minValue;
    }
    #endregion
}

/// <summary>
/// 多值損器
/// </summary>
public class Multimap<K, V> : IEnumerable, IEnumerable<KeyValuePair<K, ICollection<V>>>
{
    // *** Private Data Fields *** //

    // A dictionary holding the items
    private readonly Dictionary<K, ICollection<V>> _items = new Dictionary<K, ICollection<V>>();

    /// <summary>
    /// Explicit implementation, reached only through an IEnumerable&lt;KeyValuePair&lt;K,
    /// ICollection&lt;V&gt;&gt;&gt; reference; a foreach over a Multimap variable binds to the
    /// public non-generic GetEnumerator instead.
    /// </summary>
    IEnumerator<KeyValuePair<K, ICollection<V>>> IEnumerable<KeyValuePair<K, ICollection<V>>>.GetEnumerator()
    {
        return ((IEnumerable<KeyValuePair<K, ICollection<V>>>)_items).GetEnumerator();
    }

    // Alter the indexer's definition to use the allocation method
    public ICollection<V> this[K key]
    {
        // Reading a missing key inserts an empty List<V> for it, so even a plain lookup adds the
        // key and ContainsKey returns true afterwards.
        get
        {
            if (!_items.ContainsKey(key))
            {
                _items[key] = new List<V>();
            }
            return _items[key];
        }
    }

    public ICollection<K> Keys
    {
        get { return _items.Keys; }
    }

    public ICollection<ICollection<V>> Values
    {
        get { return _items.Values; }
    }

    /// <summary>
    /// *** Public Methods *** //
    /// 新增元件
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    public void Add(K key, V value)
    {
        // Goes through the indexer, which creates the key's list on first use; a value added twice
        // is stored twice.
        this[key].Add(value);
    }

    public bool Remove(K key, V value)
    {
        if (!_items.ContainsKey(key)) return false;
        // Removing the last value leaves an empty collection under the key; only RemoveAll deletes
        // the key itself.
        return _items[key].Remove(value);
    }

    public bool RemoveAll(K key)
    {
        return _items.Remove(key);
    }

    public void Clear()
    {
        _items.Clear();
    }

    public bool ContainsKey(K key)
    {
        return _items.ContainsKey(key);
    }

    public bool ContainsValue(K key, V value)
    {
        // Checks the key first, so asking about an absent key does not create an entry the way the
        // indexer would.
        return _items.ContainsKey(key) && _items[key].Contains(value);
    }

    // GetEnumerator from _items
    public IEnumerator GetEnumerator()
    {
        // Yields the dictionary's KeyValuePair<K, ICollection<V>> entries typed as object.
        return _items.GetEnumerator();
    }
}

public class LsUtiliTween
{
    #region  iTween Utili
    /// <summary>
    /// Each AddHash_ method has this shape: a null table is replaced by a new one, the value is
    /// stored under one fixed string key, and the same table is returned, so
    /// AddHash_delay(AddHash_time(null, 1f), 0.5f) yields one table holding both "time" and
    /// "delay".
    /// </summary>
    public static Hashtable AddHash_scale(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        // Hashtable.Add throws ArgumentException when the key is already present, so each helper
        // can be applied at most once to a given table.
        inHashTable.Add("scale", inValue);
        return inHashTable;
    }
    public static Hashtable AddHash_time(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("time", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_looptype(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("looptype", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_islocal(Hashtable inHashTable, object inValue)
    {
        if ((inHashTable) == null)
            inHashTable = new Hashtable();

        inHashTable.Add("islocal", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_delay(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("delay", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_easetype(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("easetype", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_path(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("path", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_rotation(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("rotation", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_position(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("position", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_x(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("x", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_y(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("y", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_z(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("z", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_space(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("space", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_amount(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("amount", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_alpha(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("alpha", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_color(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("color", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_oncomplete(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("oncomplete", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_oncompletetarget(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("oncompletetarget", inValue);
        return inHashTable;
    }

    public static Hashtable AddHash_oncompleteparams(Hashtable inHashTable, object inValue)
    {
        if (inHashTable == null)
            inHashTable = new Hashtable();

        inHashTable.Add("oncompleteparams", inValue);
        return inHashTable;
    }

    /// <summary>
    /// 移除所有ITween相關元件
    /// </summary>
    public static void RemoveTweenRecursive(GameObject inTarget)
    {
        // Unity defers Object.Destroy until the end of the current frame, so the components still
        // exist when this method returns.
        iTween[] _array = inTarget.GetComponents<iTween>();
        foreach (iTween item in _array)
        {
            UnityEngine.Object.Destroy(item);
        }

        // Destroying components does not change the hierarchy, so the child count read once stays
        // valid for the whole loop.
        int _child_count = inTarget.transform.childCount;
        for (int i = 0; i < _child_count; i++)
        {
            Transform _child = inTarget.transform.GetChild(i);
            // Uses Unity's implicit bool conversion, which is false for a null or destroyed
            // Transform.
            if (_child)
            {
                RemoveTweenRecursive(_child.gameObject);
            }
        }
    }

    #endregion
}
