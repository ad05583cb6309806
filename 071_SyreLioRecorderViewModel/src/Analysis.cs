/*
 * Pairs a display name with a model analysis type. The values are set through the properties or
 * through the two-argument constructor, which runs the empty one first.
 */
using SyreLio.Recorder.Action;
using SyreLio.Recorder.Model;
using System;

namespace SyreLio.Recorder.ViewModel
{
    public class Analysis
        {
            public Analysis()
            { }

            public Analysis(string name, Model.Analysis.AnalysisType type) : this()
            {
                Name = name;
                Type = type;
            }

            public string Name { get; set; }
            public Recorder.Model.Analysis.AnalysisType Type { get; set; }
        }

}
