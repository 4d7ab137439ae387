/*
 * Reads two parallel key-binding tables, primary and secondary, from saved player preferences and
 * turns held keys into axis values of 1, -1 or 0. The caller owns the tables and loadControls
 * fills them. getAxis must only be asked for names present in both tables, since it indexes them
 * directly.
 */
namespace Utilities
{
    // changes GetAsix depending on keybinds
    using System.Collections.Generic;
    using UnityEngine;

    public class controlUtility
    {
        public void loadControls(Dictionary<string, KeyCode> keyBindings, Dictionary<string, KeyCode> keyBindingsSec)
        {
            if (!PlayerPrefs.HasKey("KeyBindingsPrimary"))
                return;

            // Both tables are emptied first because Add throws on a name that is already present.
            keyBindings.Clear();
            keyBindingsSec.Clear();

            string axisesSer = PlayerPrefs.GetString("KeyBindingsPrimary");
            string axisesSerSec = PlayerPrefs.GetString("KeyBindingsSecondary");

            string[] axises = axisesSer.Split('\n');
            string[] axisesSec = axisesSerSec.Split('\n');

            for (int i = 0; i < axises.GetLength(0); i++)
            {
                // Each line is a name and a key name joined by an underscore; for example,
                // Jump_Space maps Jump to KeyCode.Space. The secondary string is read at the same
                // index, so it needs at least as many lines as the primary one.
                string[] dataOfAxis = axises[i].Split('_');
                string[] dataOfAxisSec = axisesSec[i].Split('_');

                keyBindings.Add(dataOfAxis[0], (KeyCode)System.Enum.Parse(typeof(KeyCode), dataOfAxis[1]));
                keyBindingsSec.Add(dataOfAxisSec[0], (KeyCode)System.Enum.Parse(typeof(KeyCode), dataOfAxisSec[1]));
            }
        }

        public float getAxis(Dictionary<string, KeyCode> keyBindings, Dictionary<string, KeyCode> keyBindingsSec, string axisName, string axisNameNegative = "")
        {
            // The positive name wins when both directions are held.
            if (Input.GetKey(keyBindings[axisName]) || Input.GetKey(keyBindingsSec[axisName]))
            {
                return 1;
            }
            else if (Input.GetKeyUp(keyBindings[axisName]) || Input.GetKeyUp(keyBindingsSec[axisName]))
            {
                return 0;
            }
            else
            {
                if (axisNameNegative != "")
                {
                    if (Input.GetKey(keyBindings[axisNameNegative]) || Input.GetKey(keyBindingsSec[axisNameNegative]))
                    {
                        return -1;
                    }
                    else if (Input.GetKeyUp(keyBindings[axisNameNegative]) || Input.GetKeyUp(keyBindingsSec[axisNameNegative]))
                    {
                        return 0;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
