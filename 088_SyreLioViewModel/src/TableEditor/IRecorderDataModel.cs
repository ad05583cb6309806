/*
 * Contract for a named recorder data set that pairs chart data with its general settings.
 */
using System;

namespace SyreLio.View.Model.TableEditor
{
    public interface IRecorderDataModel
    {
        String Name
        { get; set; }

        ChartsDataObject ChartsData
        { get; set; }

        GeneralSettingsModel Settings
        { get; set; }
    }
}
