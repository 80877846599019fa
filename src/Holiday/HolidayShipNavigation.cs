/*
 * Holds the ship's route state for the scene and wires its parts together. On initialization in
 * play mode it builds the resolver from the serialized destinations and hands it to the displayer
 * and controller components on the referenced objects. It passes every resolver progress change,
 * split into a from/to leg and fraction, to all displayers. It also drives the resolver each
 * frame, and it saves and restores progress, taking the lock itself to apply a loaded value.
 * Initialize has to run before ApplySaveData, because restoring uses the resolver.
 */
using UnityEngine;
using DRATEREX.Town.Core;
using System.Collections.Generic;
using System.Linq;

namespace DRATEREX.Town.Holiday
{
    public class HolidayShipNavigation : SaveableObjectStatic, INavationLockUser
    {
        [SerializeField]
        private HolidayScenes[] destinationArray;
        [SerializeField]
        private GameObject[] shipNavigationDisplayerReferences;
        [SerializeField]
        private GameObject[] shipNavigationControllerReferences;

        private HolidayShipDestinationResolver resolver;
        private List<IShipNavigationDisplayer> displayerList;
        private HolidayShipNavigationLock controllerLock;

        public override void Initialize()
        {
            base.Initialize();
            // Outside play mode no resolver is built, so GetSaveData writes -1.
            if(Application.isPlaying)
            {
                InitializeResolver();
                InitializeDisplayerAndController();
            }
        }

        public override void ApplySaveData(SaveData data)
        {
            base.ApplySaveData(data);
            // data must be ShipNavigationSaveData for the progress read below.
            ShipNavigationSaveData shipData = data as ShipNavigationSaveData;
            float progress = shipData.Progress;

            ProcessProgressValue(ref progress);

            // Locks as itself so that SetProgress accepts the value, and jumps immediately so
            // displayers show the restored place at once. If another user already holds the lock,
            // Lock fails and the value is ignored.
            resolver.ControllerLock.Lock(this);
            resolver.SetProgress(this, progress, true);
            resolver.ControllerLock.Unlock(this);
        }

        /// <summary>
        /// When the previous scene is not one of the destinations, the ship is placed at a random
        /// destination: a random value is snapped by GetNearestDestinationProgress, which uses the
        /// 0.5 threshold until the resolver has moved. Coming from an island keeps the saved value
        /// clamped to [0, 1], which turns a saved -1 into 0.
        /// </summary>
        private void ProcessProgressValue(ref float progress)
        {
            if(resolver != null && IsFromIsland() == false)
            {
                progress = Random.Range(0f, 1f);
                progress = resolver.GetNearestDestinationProgress(progress);
            }
            else
            {
                progress = Mathf.Clamp01(progress);
            }
        }

        private bool IsFromIsland()
        {
            bool isIsland = false;
            for (int i = 0; i < destinationArray.Length; i++)
            {
                // Compares the enum name with the previous scene's name, so the destination enum
                // names must match the scene names exactly.
                if (destinationArray[i].ToString() == TownLoader.PreviousSceneName)
                {
                    isIsland = true;
                    break;
                }
            }
            return isIsland;
        }

        public override SaveData GetSaveData()
        {
            var data = new ShipNavigationSaveData(base.GetSaveData());
            // -1 marks that no resolver existed when saving.
            data.Progress = resolver == null ? -1 : resolver.CurrentProgress;
            return data;
        }

        private void InitializeResolver()
        {
            resolver = new HolidayShipDestinationResolver(destinationArray, OnResolverProgressUpdate);
        }

        private void InitializeDisplayerAndController()
        {
            displayerList = new List<IShipNavigationDisplayer>();
            for (int i = 0; i < shipNavigationDisplayerReferences.Length; i++)
            {
                // Each referenced object must carry a component that implements the interface.
                // Each displayer is set up before it joins the list, in array order.
                IShipNavigationDisplayer displayer = shipNavigationDisplayerReferences[i].GetComponent<IShipNavigationDisplayer>();
                displayer.Setup(resolver);
                displayerList.Add(displayer);
            }

            for (int i = 0; i < shipNavigationControllerReferences.Length; i++)
            {
                IShipNavigationController controller = shipNavigationControllerReferences[i].GetComponent<IShipNavigationController>();
                controller.Setup(resolver);
            }
        }


        /// <summary>
        /// The resolver calls this on every progress change, including the immediate jump in
        /// ApplySaveData.
        /// </summary>
        private void OnResolverProgressUpdate(float progress)
        {
            HolidayScenes from, to;
            float lerp;

            if (resolver.GetScenesLerp(progress, out from, out to, out lerp))
            {
                UpdateDisplayer(from, to, lerp);
            }
        }

        private void UpdateDisplayer(HolidayScenes from, HolidayScenes to, float lerp)
        {
            for (int i = 0; i < displayerList.Count; i++)
            {
                displayerList[i].SetDestination(from, to, lerp);
            }
        }

        /// <summary>
        /// Without this per-frame call, progress set without immediately would never move or reach
        /// the displayers.
        /// </summary>
        private void Update()
        {
            if (resolver != null)
            {
                resolver.Update();
            }
        }
    }
}
