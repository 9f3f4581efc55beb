/*
 * Plots recorded pressure against time from a simulation space on a ZedGraph control.
 * SetSimulationSpace hooks the space's GenerationChanged event, so each new generation redraws the
 * graph. UpdateGraph draws nothing until both SetSimulationSpace and SetGPU have been called.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Cudafy;
using Cudafy.Host;
using Cudafy.Translator;
using System.Drawing;
using ZedGraph;
using EldaVan.FDTD;

namespace EldaVan
{
    class DallaTia
    {
        ZedGraphControl _zed;
        CSimulationSpace _simulationSpace;
        GPGPU _gpu;

        public DallaTia(ZedGraphControl zg1)
        {
            _zed = zg1;

            if (_zed == null)
                throw new ArgumentNullException("Please supply a valid ZedGraph instance as argument.");
        }

        internal void SetSimulationSpace(CSimulationSpace simulationSpace)
        {
            if (simulationSpace == null)
                throw new ArgumentNullException("Please supply a valid instance for 'simulationSpace' argument (was null).");

            _simulationSpace = simulationSpace;

            // End of the time axis in seconds: the number of recorded samples times the time step
            // DT.
            _zed.GraphPane.XAxis.Scale.Max = _simulationSpace.RecordingsLength * _simulationSpace.GridSettings.DT;

            _simulationSpace.GenerationChanged += _simulationSpace_GenerationChanged;
        }

        void _simulationSpace_GenerationChanged(object sender, int generation)
        {
            UpdateGraph();
        }

        internal void SetGPU(GPGPU gpu)
        {
            if (gpu == null)
                throw new ArgumentNullException("Please supply a valid instance for 'gpu' argument (was null).");

            _gpu = gpu;
        }

        internal void UpdateGraph()
        {
            if (_simulationSpace == null)
                return;
            if (_gpu == null)
                return;

            double[] timeArray = new double[_simulationSpace.RecordingsLength];
            for (int i = 0; i < timeArray.Length; i++)
            {
                // Sample i sits at i·DT. With DT = 0.0001 s, sample 3 is plotted at 0.0003 s.
                timeArray[i] = i*_simulationSpace.GridSettings.DT;
            }

            // The time axis spans the recordings, which grow as the run goes on.
            _zed.GraphPane.XAxis.Scale.Max = timeArray.Length * _simulationSpace.GridSettings.DT;

            double[] pressureArray = new double[_simulationSpace.RecordingsLength];
            var recordings = _simulationSpace.GetRecordings();
            for (int i = 0; i < pressureArray.Length; i++)
            {
                // Only row 0 of the two-dimensional recordings array is plotted.
                pressureArray[i] = recordings[0, i];
            }
            var list = new BasicArrayPointList(timeArray, pressureArray);
            // Clearing first makes each update replace the single curve instead of adding another
            // one.
            _zed.GraphPane.CurveList.Clear();
            _zed.GraphPane.AddCurve("(label)", list, Color.CornflowerBlue);
            // Invalidate asks the control to repaint with the new curve.
            _zed.Invalidate();
        }
    }
}
