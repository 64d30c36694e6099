/*
 * Animates a loading indicator by feeding elapsed time, scaled by two separate speeds, into two
 * float properties of the circle image's material every frame.
 */
using static Common.Assets.Scripts.Common.GlobalCommon;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SellaRo.Assets.Scripts.Client.Common;
using static SellaRo.Assets.Scripts.Client.UI.Screens.MainScreen;
using Scripts.Client.Common;
using Scripts.Client.UI.BasicControls;

namespace SellaRo.Assets.Scripts.Client.UI
{
    public class LoadingScene : MonoBehaviour
    {
        public float InnerCircleRotatingSpeed;
        public float OuterCircleRotatingSpeed;
        public Image RotatingCircle;

        private float _elapsedTime = 0;
        private Material _circleMaterial;

        void Awake()
        {
            _circleMaterial = RotatingCircle.material;
        }

        void Start()
        {
            // Both properties start at zero, so the animation begins from rest on the first frame.
            _circleMaterial.SetFloat("_Clockwise", 0);
            _circleMaterial.SetFloat("_Anticlockwise", 0);
        }

        void Update()
        {
            _elapsedTime += Time.deltaTime;
            // The values grow without bound; with a speed of 90, two seconds in gives 180.
            RotatingCircle.material.SetFloat("_Clockwise", _elapsedTime * InnerCircleRotatingSpeed);
            RotatingCircle.material.SetFloat("_Anticlockwise", _elapsedTime * OuterCircleRotatingSpeed);
        }
    }
}
