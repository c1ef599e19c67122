/*
 * Each time this component is enabled it fades its own UI Text from opaque to transparent over two
 * seconds, then deactivates its own object, so enabling the object again replays the fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimateText : MonoBehaviour
{

    void OnEnable()
    {
        Text lockText = GetComponent<Text>();
        if (lockText != null)
        {
            // Stopping by name first keeps a second enable from running two fades on the same Text
            // at once.
            StopCoroutine("ShowLockedText");
            StartCoroutine("ShowLockedText", lockText);
        }
    }

    private IEnumerator ShowLockedText(Text lockText)
    {
        float time = 0;
        float maxTime = 2;

        lockText.gameObject.SetActive(true);
        Color c = lockText.color;
        c.a = 1;
        lockText.color = c;

        while (time < maxTime)
        {
            c = lockText.color;
            // Alpha falls linearly from 2 to 0, so at 1.5 seconds it is 0.5.
            c.a = (maxTime - time);
            lockText.color = c;

            time += Time.deltaTime;
            yield return null;
        }

        c = lockText.color;
        c.a = 0;
        lockText.color = c;
        lockText.gameObject.SetActive(false);

    }

}
