/*
 * Tests for a weighted ChanceTable, whose Roll must return only indexes with nonzero weight, and
 * for Copier.CopyObject, which must deep-copy list fields, keep ignored fields shared and carry a
 * property over.
 */
using System.Collections;
using TalteLin.Utilities;
using Xunit;

namespace TalteLin.Tests.Utilities
{
    public class ChanceCopierTests
    {
        /// <summary>
        /// Copier's target: List should come back as a new but equal list, and Shared, named as
        /// ignored, as the same instance.
        /// </summary>
        public class Copyable : ICopyable
        {
            public ArrayList List = new ArrayList();
            public ArrayList Shared = new ArrayList();
            private int secret;
            public int Secret { get { return secret; } set { secret = value; } }
        }

        [Fact]
        public void RollIndexMatchesTheWeightsIncludingZeros()
        {
            ChanceTable table = new ChanceTable(0, 3, 0, 5);
            bool[] seen = new bool[4];
            // With weights 3 and 5 out of 8, 300 rolls make missing index 1 or 3 very unlikely,
            // while 0 and 2 must never appear.
            for (int i = 0; i < 300; i++)
                seen[table.Roll()] = true;
            Assert.Equal(new[] { false, true, false, true }, seen);
        }

        [Fact]
        public void CopierDeepCopiesCloneablesExceptIgnored()
        {
            Copyable src = new Copyable();
            src.List.Add("a");
            src.Secret = 4;
            Copyable dest = (Copyable)Copier.CopyObject(src, new Copyable(), null, new[] { "Shared" }, null);
            Assert.NotSame(src.List, dest.List);
            Assert.Equal(src.List, dest.List);
            Assert.Same(src.Shared, dest.Shared);
            Assert.Equal(4, dest.Secret);
        }
    }
}
