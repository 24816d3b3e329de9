using UnityEngine;

using System.Collections;

public class camera_Shake : MonoBehaviour
{
    /// <summary>
    /// Shakes around the starting local position for time seconds. t blends toward the random
    /// offset: 0 gives no movement, 1 the full offset of up to magnitude per axis.
    /// </summary>
    public IEnumerator shake_(float time, float magnitude, float t)
    {
        // Captured once so it can be restored at the end. z never moves.
        Vector3 originalPos = transform.localPosition;

        float elapsed = 0f;

        while (elapsed < time)
        {

            // We then get 2 random values between -1 and 1 with our Random.Range
            // Then we multiply them by our magnitude
            float x = Random.Range(-1f, 1f) * magnitude;
            float y = Random.Range(-1f, 1f) * magnitude;

            transform.localPosition = Vector3.Lerp(originalPos, new Vector3(originalPos.x + x, originalPos.y + y, originalPos.z),t);

            // we increase our elapsed variable by the time since our last frame
            elapsed += Time.deltaTime;

            yield return null;
        }

        // Once out time has elapsed we reset our cameras position
        transform.localPosition = originalPos;
    }
}
