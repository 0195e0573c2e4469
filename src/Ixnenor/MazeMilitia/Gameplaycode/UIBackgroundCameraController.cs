/*
 * Animates a background camera. StartCameraRun opens a gate and moves the camera along a spline
 * through the children of the first path root, slowly yawing it on the way. On arrival it starts
 * an endless tagged coroutine that spins the camera's parent and eases the camera toward facing
 * the parent. Path points are read from the two path roots' child positions once, in Awake. The
 * second path routine reuses the same spline field and points the camera at its parent before
 * spinning.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

namespace Ixnenor.MazeMilitia.Gameplaycode
{
    public class UIBackgroundCameraController : MonoBehaviour
    {
        public Transform myTransform;
        public Transform path1ParentTransform;
        public Transform path2ParentTransform;
        public GateController gateController;

        private Vector3[] path1Points;
        private Vector3[] path2Points;
        private LTSpline bezierPath;
        private LTSpline bezierPath2;
        private const string rotateCoroutineTag = "UIBackgroundCameraRotate";


        public void StartCameraRun()
        {
            gateController.OpenGate();
            RunOnBezierPath1();
        }

        private void RunOnBezierPath1()
        {
            // The null check makes this run only once; later calls do nothing because the field
            // stays set.
            if (bezierPath == null)
            {
                bezierPath = new LTSpline(path1Points);
                // A 12-second move; each tween update turns the camera 2 degrees per second about
                // Constants.vector3Down.
                LeanTween.move(gameObject, bezierPath, 12).setOnUpdate(a =>
                {
                    myTransform.Rotate(Constants.vector3Down, Time.deltaTime * 2);
                }).setOnComplete(() =>
                {
                    Timing.RunCoroutine(RotateAroundMaze(), rotateCoroutineTag);
                });
            }
        }

        private void RunOnBezierPath2()
        {
            // Overwrites bezierPath, so the first path's null check then blocks StartCameraRun's
            // move as well.
            bezierPath = new LTSpline(path2Points);
            LeanTween.move(gameObject, bezierPath, 12).setOnUpdate(a =>
            {
                myTransform.Rotate(Constants.vector3Down, Time.deltaTime * 6.5f);
            }).setOnComplete(() =>
            {
                myTransform.LookAt(myTransform.parent);
                Timing.RunCoroutine(RotateAroundMaze(), rotateCoroutineTag);
            });
        }

        private void Awake()
        {
            myTransform = transform;
            // Points are world positions taken at Awake, so moving the marker children later does
            // not change the paths.
            path1Points = new Vector3[path1ParentTransform.childCount];
            for (int i = 0; i < path1ParentTransform.childCount; i++)
            {
                path1Points[i] = (path1ParentTransform.GetChild(i).position);
            }

            path2Points = new Vector3[path2ParentTransform.childCount];
            for (int i = 0; i < path2ParentTransform.childCount; i++)
            {
                path2Points[i] = (path2ParentTransform.GetChild(i).position);
            }
        }

        private void Start()
        {
        }

        private void OnDisable()
        {
        }

        private void OnDestroy()
        {
            // Stops the endless rotation coroutine by its tag when this object is destroyed.
            Timing.KillCoroutines(rotateCoroutineTag); //just to be safe
        }

        private IEnumerator<float> RotateAroundMaze()
        {
            var cameraParentTransform = myTransform.parent;
            while (true)
            {
                // Spins the parent at 4.5 degrees per second, carrying the camera around it.
                cameraParentTransform.Rotate(Constants.vector3Down, Time.deltaTime * 4.5f);
                // The lerp factor is tiny, about 0.00001 per frame at 60 fps, so the camera turns
                // toward the parent only gradually.
                myTransform.forward = FastImplementations.V3Lerp(myTransform.forward, myTransform.parent.position - myTransform.position, Time.deltaTime * 0.0007f);
                yield return 0;
            }
        }
    }
}
