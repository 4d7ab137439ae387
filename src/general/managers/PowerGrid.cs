/*
 * Totals the current output of a list of power generators. Each subscribed generator gets a change
 * callback, paired with a disposer that removes it. Any change recomputes TotalPowerProvided over
 * all generators and logs it. Each generator's coordinates are recorded too, and a neighbour match
 * with recorded ones is logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Mathematics;
using UnityEngine;
using Utilities;
using Utilities.tools;
using world.power;
using Debug = UnityEngine.Debug;

namespace general.managers
{
    public class PowerGrid : IDisposable
    {
        public int TotalPowerProvided { get; private set; }

        private readonly Dictionary<IPowerGen, IDisposable> _disposables = new();
        private readonly List<IPowerGen> _powerGens = new();
        private readonly Dictionary<IPowerGen, Pair<int2, int2>> _machineCoords = new();

        public void SubscribeGen(IPowerGen powerGenerator)
        {
            // When TryAdd adds nothing, the method stops before any subscription.
            if (!_powerGens.TryAdd(powerGenerator)) return;


            powerGenerator.SubToChange(OnGeneratedPowerChange, true);
            // The disposer calls SubToChange with false to undo the subscription; Dispose and
            // UnSubscribeGen run it.
            _disposables.Add(powerGenerator, new Disposer(() => powerGenerator.SubToChange(OnGeneratedPowerChange, false)));

            foreach (var (pg, rc) in _machineCoords)
            {
                if (!NearTileCalc.IsNeighbourTile(powerGenerator.GetCoords(), rc)) continue;
                Debug.Log($"Power generator {_machineCoords[pg]} with coords {powerGenerator.GetCoords()} is in the grid");
                break;
            }

            NearTileCalc.IsNeighbourTile(powerGenerator.GetCoords(), _machineCoords.Values.ToArray());
            
            _machineCoords.Add(powerGenerator, powerGenerator.GetCoords());



        }

        private bool NextToOtherMachines(Pair<int2,int2> getCoords, params Pair<int2, int2>[] refCoords)
        {
            return false;
        }

        private void OnGeneratedPowerChange(IPowerGen powerGenerator, int amount)
        {
            // The total is rebuilt from every generator rather than adjusted by amount. For
            // example, outputs 3 and 5 give 8, and after the 5 one is removed, 3.
            TotalPowerProvided = 0;
            for (var i = 0; i < _powerGens.Count; i++)
            {
                TotalPowerProvided +=_powerGens[i].CurrentPower;
            }

            NotifyGrid();
        }

        private void NotifyGrid()
        {
            Debug.Log($"Total power production of grid [{"Grid Id Here".Col(System.Drawing.Color.CadetBlue)}]: {TotalPowerProvided}");
        }

        public void Dispose()
        {
            // This unsubscribes every generator but leaves the generator and coordinate lists
            // filled.
            foreach (var (_, disposable) in _disposables)
            {
                disposable?.Dispose();
            }

            _disposables.Clear();
        }

        public void UnSubscribeGen(PowerGenerator powerGenerator)
        {
            // An unknown generator returns here with nothing changed.
            if (_disposables.TryGetValue(powerGenerator, out var disposable))
            {
                disposable?.Dispose();
            }
            else return;
            
            _disposables.Remove(powerGenerator);
            _powerGens.Remove(powerGenerator);
            _machineCoords.Remove(powerGenerator);
            // Recomputing after removal drops the removed generator's output from the total.
            OnGeneratedPowerChange(powerGenerator,0);
        }
    }
}
