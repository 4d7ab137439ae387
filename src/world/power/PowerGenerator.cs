using general.managers;
using Unity.Mathematics;
using UnityEngine;
using Utilities.tools;

namespace world.power
{
    /// <summary>
    /// Base for generators: registers with the power manager on start, removes itself on destroy,
    /// and reports output through OnPowerChange.
    /// </summary>
    public abstract class PowerGenerator : MonoBehaviour, IPowerGen, IBuildingCoords
    {
        [SerializeField] public int maxGeneratedPower;

        private int _currGenPow;

        private float _percentValue;

        private int2 _tileCoord;
        private int2 _nodeCoord;

        protected int CurrentGeneratedPower
        {
            get => _currGenPow;
            // Clamped to 0..maxGeneratedPower, so with a max of 40 a set of 55 stores 40 and a set
            // of -3 stores 0.
            set => _currGenPow = Mathf.Clamp(value, 0, maxGeneratedPower);
        }

        public int CurrentPower => CurrentGeneratedPower;

        public event System.Action<IPowerGen, int> OnPowerChange;
        protected abstract void Init();

        private void Awake()
        {
            Init();
        }

        /// <summary>
        /// Subscribes once the building has handed over its coordinates (right after it is
        /// placed) and before a subclass sets its first output.
        /// </summary>
        private void Start()
        {
            SubscribeToManager();
        }


        public void SubscribeToManager()
        {
            PowerManager.I.SubscribeGen(this);
        }

        /// <summary>
        /// The same handler is passed with sub false to detach it; attaching twice means it fires
        /// twice.
        /// </summary>
        public void SubToChange(System.Action<IPowerGen, int> generatedPowerChange, bool sub = true)
        {
            if (sub)
            {
                OnPowerChange += generatedPowerChange;
            }
            else
            {
                OnPowerChange -= generatedPowerChange;
            }
        }

        /// <summary>
        /// Subclasses call this after changing output; listeners get the clamped value, not the
        /// requested one.
        /// </summary>
        protected void InvokeOnPowerChange()
        {
            OnPowerChange?.Invoke(this, CurrentGeneratedPower);
        }

        private void OnDestroy()
        {
            PowerManager.I.UnSubscribeGen(this);
        }

        public void SetCoords(int2 tileCoord, int2 nodeCoord)
        {
            _tileCoord = tileCoord;
            _nodeCoord = nodeCoord;
        }

        public Pair<int2, int2> GetCoords()
        {
            return new Pair<int2, int2>(_tileCoord, _nodeCoord);
        }
    }
}
