using System;
using System.Collections.Generic;

namespace CommUtils
{
    public class MicroDefinitionsManager
    {
        private List<MicroDefinition> MicroParameterDefinitions = new List<MicroDefinition>();
        private List<MicroDefinition> MicroUnitDefinitions = new List<MicroDefinition>();
        private List<MicroDefinition> MicroToolTipDefinitions = new List<MicroDefinition>();
        private List<MicroDefinition> MicroGroupDefinitions = new List<MicroDefinition>();

        // Parameter definitions
        /// <summary>
        /// Adds new parameter definition to the manager.
        /// </summary>
        /// <param name="ID">Definition ID number.</param>
        /// <param name="text">Definition text.</param>
        public void AddParameterDefinition(string ID, string text)
        {
            try
            {
                MicroDefinition definition = new MicroDefinition(ID, text);
                MicroParameterDefinitions.Add(definition);
            }
            catch (Exception e)
            { throw new Exception("Failed to add definition to the manager. " + e.Message); }
        }

        // Tooltip definitions
        /// <summary>
        /// Adds new tooltip definition to the manager.
        /// </summary>
        /// <param name="ID">Definition ID number.</param>
        /// <param name="text">Definition text.</param>
        public void AddToolTipDefinition(string ID, string text)
        {
            try
            {
                MicroDefinition definition = new MicroDefinition(ID, text);
                MicroToolTipDefinitions.Add(definition);
            }
            catch (Exception e)
            { throw new Exception("Failed to add definition to the manager. " + e.Message); }
        }

        // Unit definitions
        /// <summary>
        /// Adds new unit definition to the manager.
        /// </summary>
        /// <param name="ID">Definition ID number.</param>
        /// <param name="text">Definition text.</param>
        public void AddUnitDefinition(string ID, string text)
        {
            try
            {
                MicroDefinition definition = new MicroDefinition(ID, text);
                MicroUnitDefinitions.Add(definition);
            }
            catch (Exception e)
            { throw new Exception("Failed to add definition to the manager. " + e.Message); }
        }

        // Group definitions
        /// <summary>
        /// Adds new group definition to the manager.
        /// </summary>
        /// <param name="module">Module number.</param>
        /// <param name="table">Table number.</param>
        /// <param name="text">Text to be showed.</param>
        public void AddGroupDefinition(string module, string table, string text)
        {
            try
            {
                MicroDefinition definition = new MicroDefinition(module, table, text);
                MicroGroupDefinitions.Add(definition);
            }
            catch (Exception e)
            { throw new Exception("Failed to add definition to the manager. " + e.Message); }
        }

        // Getters

        // Parameters
        /// <summary>
        /// Gets parameter text.
        /// </summary>
        /// <param name="ID">ID number of the parameter.</param>
        /// <returns>String value of the parameter. Empty string if ID not found.</returns>
        public string GetParameterText(string ID)
        {
            try
            {
                foreach (MicroDefinition definition in MicroParameterDefinitions)
                {
                    if (definition.ID.Equals(ID))
                        return definition.Text;
                }
            }
            catch (Exception e)
            { throw new Exception("Failed to get parameter text for ID " + ID + ". " + e.Message); }
            return string.Empty;
        }

        // Tooltip
        /// <summary>
        /// Gets tooltip text.
        /// </summary>
        /// <param name="ID">ID number of the tooltip.</param>
        /// <returns>String value of the tooltip. Empty string if ID not found.</returns>
        public string GetTooltipText(string ID)
        {
            try
            {
                foreach (MicroDefinition definition in MicroToolTipDefinitions)
                {
                    if (definition.ID.Equals(ID))
                        return definition.Text;
                }
            }
            catch (Exception e)
            { throw new Exception("Failed to get parameter text for ID " + ID + ". " + e.Message); }
            return string.Empty;
        }

        // Unit
        /// <summary>
        /// Gets unit text.
        /// </summary>
        /// <param name="ID">ID number of the unit.</param>
        /// <returns>String value of the unit. Empty string if ID not found.</returns>
        public string GetUnitText(string ID)
        {
            try
            {
                foreach (MicroDefinition definition in MicroUnitDefinitions)
                {
                    if (definition.ID.Equals(ID))
                        return definition.Text;
                }
            }
            catch (Exception e)
            { throw new Exception("Failed to get unit text for ID " + ID + ". " + e.Message); }
            return string.Empty;
        }

        // Group
        /// <summary>
        /// Gets group definition text.
        /// </summary>
        /// <param name="module">Module number.</param>
        /// <param name="table">Table number.</param>
        /// <returns>String value for group. Empty string if not found.</returns>
        public string GetGroupText(string module, string table)
        {
            try
            {
                foreach (MicroDefinition definition in MicroGroupDefinitions)
                {
                    if (definition.Module.Equals(module) && definition.Table.Equals(table))
                        return definition.Text;
                }
            }
            catch (Exception e)
            { throw new Exception("Failed to get group text for M " + module + ", T " + table + ". " + e.Message); }
            return string.Empty;
        }

        /// <summary>
        /// Clears all definitions.
        /// </summary>
        public void ClearDefinitions()
        {
            try
            {
                MicroParameterDefinitions.Clear();
                MicroToolTipDefinitions.Clear();
                MicroUnitDefinitions.Clear();
                MicroGroupDefinitions.Clear();
            }
            catch (Exception e)
            { throw new Exception("Failed to clear definitions. " + e.Message); }
        }
    }
}
