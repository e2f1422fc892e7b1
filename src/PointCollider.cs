/*
 * Counts the matching objects that enter this trigger and shows the count on a text label that is
 * turned toward the player every frame.
 */
using UnityEngine;
using TMPro;
public class PointCollider : MonoBehaviour
{
    public TextMeshProUGUI Display;
    public int Score;
    public string TargetTag;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Display.transform.LookAt(BundleManager.Instance.Player.transform.position, transform.up);
        Display.text = Score.ToString();
    }
    private void OnTriggerEnter(Collider other)
    {
        // Matches by tag or by name; every entry counts again, even when the same object
        // re-enters.
        if(other.gameObject.tag.Equals(TargetTag)||other.gameObject.name.Equals(TargetTag))
        {
            Score += 1;
        }
    }
}
