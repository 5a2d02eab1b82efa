/*
 * Checks the log view model and the observable ring buffer. A limited log drops its oldest lines.
 * Selecting a list of line indices marks exactly those lines and asks once to scroll. The ring
 * buffer reports each new item's index until it is full, then reports a reset.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Ula.Features;
using Ula.Utils;
using Xunit;

namespace Ula.Tests
{
    public class LogTests
    {
        [Fact]
        public void LimitedLogKeepsTheLastLimitLines()
        {
            // The callback gets a row and a row count; this test ignores it.
            var log = new LogViewModel((row, rows) => { });
            log.IsLimited = true;
            log.Limit = 2;
            foreach (var text in new[] { "a", "b", "c" })
                log.NewLineOnline(text);
            // With a limit of 2, adding a, b and c drops a, the oldest.
            Assert.Equal(new[] { "b", "c" }, log.Lines.Select(l => l.Text));
        }

        [Fact]
        public void SelectingByListMarksThoseLinesAndScrollsToTheLast()
        {
            var shown = new List<(int, int)>();
            var log = new LogViewModel((row, rows) => shown.Add((row, rows)));
            for (int i = 0; i < 4; i++)
                log.NewLineOnline(i, "line " + i);
            ((IMultiSelectable)log).Select(new List<int> { 1, 2 });
            Assert.Equal(new[] { false, true, true, false }, log.Lines.Select(l => l.IsSelected));
            Assert.Equal(new[] { (2, 4) }, shown);
        }

        [Fact]
        public void RingBufferTellsTheNewItemsIndexThenResetsOnceFull()
        {
            var ring = new ObservableRingBuffer<string>(3);
            var changes = new List<NotifyCollectionChangedEventArgs>();
            ring.CollectionChanged += (sender, e) => changes.Add(e);
            foreach (var item in new[] { "a", "b", "c", "d" })
                ring.Add(item);
            // With capacity 3, a and b arrive while there is room and report start indices 0 and
            // 1. c fills the buffer and d overwrites a, and both report Reset.
            Assert.Equal(new[] { 0, 1 }, changes.Take(2).Select(e => e.NewStartingIndex));
            Assert.All(changes.Skip(2), e => Assert.Equal(NotifyCollectionChangedAction.Reset, e.Action));
            // Enumeration runs oldest first, so after d overwrites a the order is b, c, d.
            Assert.Equal(new[] { "b", "c", "d" }, ring);
        }
    }
}
