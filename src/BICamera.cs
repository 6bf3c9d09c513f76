/*
 * Enlarges the orthographic size of the camera on this GameObject once, in Awake, when the screen
 * is narrower than a 1080 by 1920 portrait layout, so that the reference width still fits. Screens
 * as wide as that aspect or wider keep the size set in the scene.
 */
using UnityEngine;

namespace SynoMex
{
    public class BICamera : MonoBehaviour
    {
        float device_width;
        float device_height;

        float standard_width = 1080;
        float standard_height = 1920;

        Vector3 hit_position = Vector3.zero;
        Vector3 current_position = Vector3.zero;
        Vector3 camera_position = Vector3.zero;

        void Awake()
        {
            device_width = Screen.width;
            device_height = Screen.height;

            SetCameraSize();
        }

        void SetCameraSize()
        {
            float ratio = 0f;

            float standardRatio = standard_width / standard_height;
            float deviceRatio = device_width / device_height;

            // Example: a 1080×2340 screen gives 0.4615 against 0.5625, so the size is multiplied
            // by about 1.22. A 1536×2048 screen (0.75) skips this branch.
            if (deviceRatio < standardRatio)
            {
                ratio = standardRatio / deviceRatio;
                GetComponent<Camera>().orthographicSize = GetComponent<Camera>().orthographicSize * ratio;
            }
        }

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
        }

        void LeftMouseDrag()
        {
            current_position.z = hit_position.z = camera_position.y;
            Vector3 camera_v = Camera.main.ScreenToWorldPoint(current_position) - Camera.main.ScreenToWorldPoint(hit_position);
            camera_v.x = 0f; //只能宽的方向移动
            Vector3 to_position = camera_position + camera_v;

            transform.position = to_position;
        }
    }
}
