/*
 * These tests cover Config's string lists kept in PlayerPrefs and the Path stroke smoother. A list
 * is stored as its entries each followed by a newline; reading splits it back and drops empty
 * entries, and assigning null leaves the stored value alone. Path keeps the added points and
 * places smoothed points between them, so k kept points yield (k-1)*InterpolationRatio+1
 * positions.
 */
using System.Collections.Generic;
using ChildPaintGame;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Config's lists kept in PlayerPrefs, and a stroke's Path.</summary>
    public class ConfigAndPathTests
    {
        // A fresh run with fresh saves; a scene with no builder is empty.
        static Config Fresh()
        {
            Play.Start("none");
            return Config.sharedConfig;
        }

        [Fact]
        public void Lists_JoinedInPrefs_SplitBack_EmptyEntriesDropped()
        {
            Config config = Fresh();
            config.HistoryImages = new List<string> { "zwfolder_zw01_1", "", "zwfolder_zw02_1" };
            // Each entry, the empty one included, is written with a trailing newline.
            Assert.Equal("zwfolder_zw01_1\n\nzwfolder_zw02_1\n", PlayerPrefs.GetString("history_images"));
            // Reading back drops the empty entry.
            Assert.Equal(new[] { "zwfolder_zw01_1", "zwfolder_zw02_1" }, config.HistoryImages);
            // Empty entries are dropped wherever they sit, leading ones included.
            PlayerPrefs.SetString("UnLockItem", "\n\nzw02\n");
            Assert.Equal(new[] { "zw02" }, config.UnLock);
            // A list with no stored key reads as empty.
            Assert.Empty(config.cacheToLocal);
        }

        [Fact]
        public void NullListKeepsStored_EmptyListReadsBackEmpty()
        {
            Config config = Fresh();
            config.UnLock = new List<string> { "zw02" };
            // Setting null leaves the earlier stored list in place.
            config.UnLock = null;
            Assert.Equal(new[] { "zw02" }, config.UnLock);
            // An empty list still writes the key, and it reads back as empty.
            config.UnLock = new List<string>();
            Assert.True(PlayerPrefs.HasKey("UnLockItem"));
            Assert.Empty(config.UnLock);
        }

        [Fact]
        public void HistoryIndex_ZeroUntilSet_KeptPerPicture()
        {
            Config config = Fresh();
            // A picture with no saved index reads 0, and indices are kept separately for each
            // picture name.
            Assert.Equal(0, config.GetHistoryIndex("zwfolder_zw01"));
            config.SetHistoryIndex("zwfolder_zw01", 3);
            Assert.Equal(3, config.GetHistoryIndex("zwfolder_zw01"));
            Assert.Equal(0, config.GetHistoryIndex("zwfolder_zw02"));
        }

        [Fact]
        public void Path_OnePointCountsOne()
        {
            Fresh();
            var path = new Path();
            path.AddPoint(new Vector2(5, 6));
            Assert.Equal(1, path.GetPointsCount());
            // A single point gives one position, with z set to 0.
            Assert.Equal(new Vector3(5, 6, 0), path.GetPositions()[0]);
        }

        [Fact]
        public void Path_MorePoints_SmoothedCountThroughKeptPoints()
        {
            // The ratio is read from the config rather than fixed here, so the expected counts
            // follow whatever it is.
            int ratio = Fresh().InterpolationRatio;
            var path = new Path();
            var kept = new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 10, 0) };
            foreach (Vector3 point in kept) path.AddPoint(point);
            Vector3[] positions = path.GetPositions();
            // Three kept points leave two gaps, so 2*ratio+1 positions; with a ratio of 4 that is
            // 9.
            Assert.Equal(2 * ratio + 1, path.GetPointsCount());
            Assert.Equal(2 * ratio + 1, positions.Length);
            // Kept point i sits at index i*ratio among the positions.
            for (int i = 0; i < kept.Length; i++) Assert.Equal(kept[i], positions[i * ratio]);
            // Between kept points the positions are new, smoothed ones.
            Assert.DoesNotContain(positions[1], kept);
            path.AddPoint(new Vector3(0, 10, 0));
            // A fourth point adds a third gap, giving 3*ratio+1 positions.
            Assert.Equal(3 * ratio + 1, path.GetPointsCount());
        }
    }
}
