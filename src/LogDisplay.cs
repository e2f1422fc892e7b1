/*
 * Every TimeShow seconds, removes the first LogOut entry. Each frame, redraws the whole log into
 * LogOutText.
 */
using UnityEngine;
using TMPro;
public class LogDisplay : MonoBehaviour
{
    public TextMeshProUGUI LogOutText;
    public float TimeShow = 2.0f;
    // Update is called once per frame
    float TimePassed = 0;
    void Update()
    {
        TimePassed += Time.deltaTime;
        if (TimePassed >= TimeShow)
        {
            TimePassed = 0;
            LogOut.RemoveLog(0);
        }

        LogOutText.text = LogOut.ToLog();
    }
}
