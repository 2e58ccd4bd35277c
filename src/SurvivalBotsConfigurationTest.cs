/*
 * Editor context-menu helper that writes the bot configurations from
 * SurvivalBotConfigurationFabric to a text file in the project's data folder. It covers 100 waves
 * and overwrites the file on each run. Each wave gets a header line, then three lines, one per j
 * from 0 to 2. Each line lists equipment indices, ability flags and stats separated by " || ".
 */
using UnityEngine;

public class SurvivalBotsConfigurationTest : MonoBehaviour {

    [ContextMenu("Test")]
    public void Test ()
    {
        // The file name is joined to Application.dataPath with a backslash.
        string dataPath = Application.dataPath + "\\BotConfigurationTest.txt";
        // The false argument truncates any existing file, so each run replaces the previous
        // report. The using block closes the writer even if Create throws.
        using (System.IO.StreamWriter writer = new System.IO.StreamWriter(dataPath, false))
        {
            for (int i = 0; i < 100; i++)
            {
                // Headers are 1-based while Create receives the 0-based i, so "Wave:1" lists
                // Create(0, j).
                writer.WriteLine("Wave:"+(i+1));
                for (int j = 0; j < 3; j++)
                {
                    SurvivalBotConfiguration configuration = SurvivalBotConfigurationFabric.Create(i, j);
                    // Builds a line such as "Armor: <value> || Shield: <value> || ... ||
                    // MaxEndurance: <value>". Booleans print as True or False, and -1 equipment
                    // values print as -1.
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    stringBuilder.Append("Armor: ");
                    stringBuilder.Append(configuration.Armor);
                    stringBuilder.Append(" || ");
                    stringBuilder.Append("Shield: ");
                    stringBuilder.Append(configuration.Shield);
                    stringBuilder.Append(" || ");
                    stringBuilder.Append("One Hand: ");
                    stringBuilder.Append(configuration.OneHand);
                    stringBuilder.Append(" || ");
                    stringBuilder.Append("Two Hand: ");
                    stringBuilder.Append(configuration.TwoHand);
                    stringBuilder.Append(" || ");
                    stringBuilder.Append("CanBlock: ");
                    stringBuilder.Append(configuration.CanBlock);
                    stringBuilder.Append(" || ");
                    stringBuilder.Append("CanPowerAttack: ");
                    stringBuilder.Append(configuration.CanPowerAttack);
                    stringBuilder.Append(" || ");
                    stringBuilder.Append("CanKick: ");
                    stringBuilder.Append(configuration.CanKick);
                    stringBuilder.Append(" || ");
                    stringBuilder.Append("CanDodge: ");
                    stringBuilder.Append(configuration.CanDoudge);
                    stringBuilder.Append(" || ");
                    stringBuilder.Append("MaxStrength: ");
                    stringBuilder.Append(configuration.MaxStrength);
                    stringBuilder.Append(" || ");
                    stringBuilder.Append("MaxHealth: ");
                    stringBuilder.Append(configuration.MaxHealth);
                    stringBuilder.Append(" || ");
                    stringBuilder.Append("MaxEndurance: ");
                    stringBuilder.Append(configuration.MaxEndurance);
                    writer.WriteLine(stringBuilder.ToString());
                }
            }
        }

    }
}
