/*
 * Sends "Refresh" to this object and its children whenever the app resumes.
 */
using UnityEngine;

public class RefreshOnResume : MonoBehaviour {
    void OnApplicationPause(bool isPaused) {
        if (!isPaused) {
            BroadcastMessage("Refresh");
        }
    }
}
