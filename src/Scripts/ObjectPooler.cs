using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Has a number of objects both for disabling and later reuse.  Keeps objects loaded and ready to be reused.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    public GameObject pooledObject;   
    public int pooledAmount = 20;
    /// <summary>
    /// Whether it's ok to expand the number of objects available if all existing ones are in use.
    /// Risky if there is another leaky part ready to grow the footprint indefinitely.
    /// </summary>
    public bool willGrow = true;
    public int growAmount = 20;

    private List<GameObject> pool;

    private void Awake()
    {
        pool = new List<GameObject>();
        AddToPool(pooledAmount);            
    }

    /// <summary>
    /// Cycles through all the objects in pool, returning any that are not active.
    /// 
    /// </summary>
    /// <remarks>
    /// Not an elegant way to do things, cycling through all the enemies each time.  Fragile.
    /// 
    /// If something is still performing an animation when it's disabled, this will throw a wobbler and return that
    /// obejct again the next time it's called for.  To prevent that, when you mean to get an object and disable it,
    /// use SafeDisable(); 
    /// 
    /// This can be mitigated by checking for whether objects have finished their deathanimations
    /// http://docs.unity3d.com/Documentation/ScriptReference/Animator.GetCurrentAnimatorStateInfo.html
    /// </remarks>
    public GameObject GetPooledObject()
    {
        // Linear scan. The object is handed out still inactive, so the caller must activate it or
        // the next call returns it again.
        for (int i = 0; i < pool.Count; i++)
        {
            if (!pool[i].activeInHierarchy)
            {
                return pool[i];
            }
        }
        // Without growth, null is returned when every object is active.
        if (willGrow)
        {
            int firstNew = pool.Count;
            AddToPool(growAmount);
            // Returns the first of the new batch. The pool never shrinks.
            return pool[firstNew];
        }
        //Game over at that point.
        return null;
    }

    private void AddToPool(int amount)
    {
		int start = pool.Count;
		for (int i = start; i < start + amount; i++)
        {
            pool.Add((GameObject)Instantiate(pooledObject));
			// New objects are parented under the pooler and stay inactive until handed out.
			pool[i].transform.parent = transform;
            pool[i].SetActive(false);
        }
    }

    public void SafeDisableAll()
    {
        StartCoroutine("DisableAtEndOfFrame");
    }

    private IEnumerator DisableAtEndOfFrame()
    {
        // Every pooled object is deactivated only after the frame has rendered.
        yield return new WaitForEndOfFrame();
        foreach (var obj in pool)
        {
            obj.SetActive(false);
        }
    }
}
