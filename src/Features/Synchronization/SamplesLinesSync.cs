/*
 * Ties a sample view to a line view through an ISynchronizator. A sample picked on the plots and a
 * line picked in the log both end in SelectSample, which marks that sample and all of its lines,
 * or clears both views when the index equals Synchronizator.invalidIdx.
 */
using System;
using System.Collections.Generic;

namespace Ula.Features.Synchronization
{
    /// <summary>
    /// Joins the samples' and the lines' selections: selecting either selects the sample and all
    /// of its lines.
    /// </summary>
    public class SamplesLinesSync
    {
        public interface ISynchronizator
        {
            int NextSampleIdx( DateTime dt );
            int NextLineIdx( DateTime dt );
            IList<int> LineIdx( int sampleIdx );
            int SampleIdx( int lineIdx );
        }

        private readonly ISynchronizator sync;
        private readonly ISingleSelectable samples;
        private readonly IMultiSelectable lines;

        public SamplesLinesSync( ISynchronizator sync, ISingleSelectable samples, IMultiSelectable lines )
        {
            this.sync = sync;
            this.samples = samples;
            this.lines = lines;
            samples.Selected += SelectSample;
            // A picked line is mapped to its sample first, so picking one line selects every line
            // of that sample, not just the one picked.
            lines.Selected += ( lineIdx ) => SelectSample( sync.SampleIdx( lineIdx ) );
        }

        private void SelectSample( int sampleIdx )
        {
            // An index with no sample clears both views instead of selecting anything.
            if( Synchronizator.invalidIdx == sampleIdx )
            {
                samples.Unselect();
                lines.Unselect();
                return;
            }
            samples.Select( sampleIdx );
            lines.Select( sync.LineIdx( sampleIdx ) );
        }
    }
}
