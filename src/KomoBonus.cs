/*
 * Records its starting world position on Awake and has a coroutine that slides the object left at
 * a fixed speed until x reaches -500.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KomoBonus : MonoBehaviour
{
    Vector3 originalPos;
    [SerializeField] GameObject model;

    Coroutine moveCoroutine;

    private void Awake()
    {
        originalPos = transform.position;
    }

    public void ResetKomo()
    {
    }

    public void StartMove()
    {
    }

    IEnumerator Move()
    {
        
        while (true)
        {
            var pos = transform.position;
            if(pos.x <= -500)
            {
                yield break;
            }
            // At 100 units per second, an object starting at x = 0 reaches -500 after about 5
            // seconds; frame-scaled time makes it stop while Time.timeScale is 0.
            pos.x -= 100f * Time.deltaTime;
            transform.position = pos;
            yield return null;
        }
    }

    private void OnMouseDown()
    {
    }
}
