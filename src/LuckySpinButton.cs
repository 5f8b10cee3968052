/*
 * A spin button that bounces in for a set duration and counts the duration down each frame. It
 * spins its wheel only while more than 3 seconds remain, then bounces out and deactivates when the
 * time runs out.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LuckySpinButton : MonoBehaviour {
    [SerializeField]
    protected Image wheel;
    
    private float duration = 0;
    private bool isStopped = false;

    private void Update() {
        duration -= Time.deltaTime;
        // isStopped makes Stop run once per countdown while duration keeps decreasing. Because
        // duration starts at 0, an enabled button that never got StartWithDuration dismisses
        // itself on its first frame.
        if (duration <= 0 && !isStopped){
            Stop();
        }
        // Speed is in degrees per second: 5 s left gives (5-3)*200 = 400, and at 3 s or less it is
        // zero or negative, so SpinUpdate returns and the wheel holds still.
        SpinUpdate((duration - 3)*200);
    }

    private void SpinUpdate(float speed)
    {
        if (speed <= 0) {
            return;
        }

        Vector3 rotation = wheel.transform.rotation.eulerAngles;
        float angleToAdd = speed * Time.deltaTime;
        rotation.z += angleToAdd;
        if (rotation.z > 360) {
            rotation.z = rotation.z - 360;
        } else if (rotation.z < 360) {
            rotation.z += 360;
        }

        wheel.transform.eulerAngles = rotation;
    }

    public void StartWithDuration(float duration) {
        this.SetActive(true);
        // Expects a BounceRightAnim on the same GameObject; Stop looks it up the same way.
        var bounce = GetComponent<BounceRightAnim>();
        bounce.Show();
        this.duration = duration;
        isStopped = false;
    }

    public void Stop() {
        var bounce = GetComponent<BounceRightAnim>();
        bounce.Dismiss(() => {
            gameObject.SetActive(false);
        });
        isStopped = true;
    }

    public void SetActive(bool isActive) {
        if (gameObject.activeSelf != isActive) {
            gameObject.SetActive(isActive);
        }
    }
}
