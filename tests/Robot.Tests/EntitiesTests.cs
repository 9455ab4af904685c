/*
 * Checks entity helpers without a server: joining the fragments of friend and group messages,
 * reading a FontStyle back from its text, saving and reloading a RobotConfig, and the grid text of
 * ListIntArrayConverter. The config test writes under the account's folder and deletes that folder
 * at the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Robot.Framework;
using Robot.Framework.Entities;
using Robot.Framework.SDK;
using Robot.Framework.Utils;
using Xunit;

namespace Robot.Tests
{
    public class EntitiesTests
    {
        [Fact]
        public void NormalIMConcatJoinsFragmentsSortedBySequence()
        {
            // QQClient sorts friend-message fragments by FragmentSequence before joining them.
            var nims = new[] { "c", "a", "b" }.Select(t => new NormalIM(null) { Message = t, FragmentSequence = (byte)(t[0] - 'a'), Sender = 5 }).ToList();
            // FragmentSequence is 2 for c, 0 for a and 1 for b, so the sorted list joins as a, b,
            // c; the Sender of 5 is taken from the fragments.
            NormalIM im = NormalIM.Concat(nims.OrderBy(n => n.FragmentSequence).ToList());
            Assert.Equal("abc", im.Message);
            Assert.Equal(5u, im.Sender);
        }

        [Fact]
        public void ClusterIMConcatJoinsFragmentsInBufferOrder()
        {
            // QQClient passes group fragments as buffered, without sorting.
            var cims = new List<ClusterIM> { new ClusterIM(null) { Message = "b", FragmentSequence = 1 }, new ClusterIM(null) { Message = "a", FragmentSequence = 0 } };
            // Here Concat is called on an empty ClusterIM; "b" stays first although its
            // FragmentSequence is 1.
            Assert.Equal("ba", new ClusterIM(null).Concat(cims).Message);
        }

        /// <summary>A style's text reads back as the same style, with combined flags or a named color.</summary>
        [Theory]
        [InlineData(FontFlag.BOLD | FontFlag.ITALIC, "#102030")]
        [InlineData(FontFlag.UNDERLINE, "Red")]
        public void FontStyleTextReadsBack(FontFlag flag, string color)
        {
            var style = new FontStyle { FontName = "宋体", FontSize = 10, Color = System.Drawing.ColorTranslator.FromHtml(color), FontFlag = flag, RandColor = true };
            var read = new FontStyle(style.ToString());
            // Colors are compared by ToArgb, so a named color that reads back as a plain ARGB
            // value still matches.
            Assert.Equal(("宋体", (byte)10, style.Color.ToArgb(), flag, true), (read.FontName, read.FontSize, read.Color.ToArgb(), read.FontFlag, read.RandColor));
        }

        [Fact]
        public void ConfigSavedThenLoadedKeepsValues()
        {
            const uint qq = 3987650123;
            string dir = Util.MapPath($"./QQ/{qq}", false);
            try
            {
                // With nothing saved yet, Load gives the defaults, such as the font 宋体.
                RobotConfig config = PluginConfig.Load<RobotConfig>(qq);
                Assert.Equal("宋体", config.FontName);
                config.FontName = "黑体";
                config.Server = "127.0.0.1";
                config.AdminQQs.Add(10001);
                config.UninstallPlugin["p"] = 2;
                config.Save();

                RobotConfig loaded = PluginConfig.Load<RobotConfig>(qq);
                Assert.Equal(qq, loaded.QQ);
                Assert.Equal(new uint[] { 10001 }, loaded.AdminQQs);
                Assert.Equal(2, loaded.UninstallPlugin["p"]);
                // The serialized forms match, so every saved field survives the round trip, not
                // just the ones checked above.
                Assert.Equal(JSON.Serialize(config), JSON.Serialize(loaded));
            }
            finally
            {
                // Removes the folder that Save wrote, whether or not the asserts passed.
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }

        /// <summary>The grid's text of a List&lt;int[]&gt;: one array a line, items joined by "-"; an unset list shows empty.</summary>
        [Fact]
        public void ListIntArrayConverterShowsEachArrayOnALine()
        {
            var converter = new ListIntArrayConverter();
            // Arrays are joined by Environment.NewLine, so the expected text follows the
            // platform's line ending.
            Assert.Equal("1-2" + System.Environment.NewLine + "3", converter.ConvertTo(null, null, new List<int[]> { new[] { 1, 2 }, new[] { 3 } }, typeof(string)));
            Assert.Equal("", converter.ConvertTo(null, null, null, typeof(string)));
        }
    }
}
