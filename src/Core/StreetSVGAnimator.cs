using SVGImporter;
using UnityEngine;
using UnityEngine.Events;

namespace DRATEREX.Town.Core
{
    /// <summary>
    /// Flip-book animation: steps through Frames on the SVGRenderer of this object at frameRate,
    /// forward (direction true) or back. progress runs from 0 (first frame) to 1 (last frame).
    /// OnFrameChange reports each new frame; OnComplete a run that reached its end without loop.
    /// </summary>
    public class StreetSVGAnimator : MonoBehaviour
    {
        [SerializeField]
        protected SVGAsset[] Frames;
        [SerializeField]
        private float frameRate = 24f;
        [SerializeField]
        private bool loop;
        [SerializeField]
        private bool playOnAwake;

        public bool direction = true;
        public UnityEvent<StreetSVGAnimator> OnComplete = new UnityEvent<StreetSVGAnimator>();
        public UnityEvent<StreetSVGAnimator, int> OnFrameChange = new UnityEvent<StreetSVGAnimator, int>();

        private float currentProgress;
        private int currentFrame = -1;
        private SVGRenderer svgRenderer;

        public bool isPlaying { get; private set; }

        public float progress
        {
            get { return currentProgress; }
            set
            {
                currentProgress = Mathf.Clamp01(value);
                ShowFrame();
            }
        }

        private SVGRenderer SvgRenderer
        {
            get
            {
                if (svgRenderer == null)
                {
                    svgRenderer = GetComponent<SVGRenderer>();
                }
                return svgRenderer;
            }
        }

        private void Start()
        {
            if (playOnAwake && !isPlaying)
            {
                Restart();
            }
        }

        private void Update()
        {
            if (!isPlaying || Frames == null || Frames.Length == 0)
            {
                return;
            }

            float step = Time.deltaTime * frameRate / Frames.Length;
            float next = currentProgress + (direction ? step : -step);
            bool reachedEnd = direction ? next >= 1f : next <= 0f;
            if (reachedEnd && loop)
            {
                next += direction ? -1f : 1f;
            }
            progress = next;

            if (reachedEnd && !loop)
            {
                isPlaying = false;
                OnComplete.Invoke(this);
            }
        }

        /// <summary>
        /// Plays on from the current progress; a run that already reached its end starts over.
        /// </summary>
        public void Play()
        {
            if (!loop && (direction ? currentProgress >= 1f : currentProgress <= 0f))
            {
                currentFrame = -1;
                progress = direction ? 0f : 1f;
            }
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// Plays from the start of the current direction: the first frame forward, the last back.
        /// </summary>
        public void Restart()
        {
            currentFrame = -1;
            progress = direction ? 0f : 1f;
            isPlaying = true;
        }

        /// <summary>
        /// Puts the frame for the current progress on the renderer again.
        /// </summary>
        public void UpdateMesh()
        {
            if (Frames != null && Frames.Length > 0 && SvgRenderer != null)
            {
                SvgRenderer.vectorGraphics = Frames[FrameIndex()];
            }
        }

        private int FrameIndex()
        {
            return Mathf.Min(Mathf.FloorToInt(currentProgress * Frames.Length), Frames.Length - 1);
        }

        private void ShowFrame()
        {
            if (Frames == null || Frames.Length == 0)
            {
                return;
            }
            UpdateMesh();
            int frame = FrameIndex();
            if (frame != currentFrame)
            {
                currentFrame = frame;
                OnFrameChange.Invoke(this, frame);
            }
        }
    }
}
