/*
 * Checks that disposing HotTopicViewModel while a hot-search query started by QureData may still
 * be running completes without throwing; Record.Exception returns null when nothing is thrown.
 */
using DllCardHotTopic.ViewModel;
using Xunit;

namespace Cards2.Tests
{
    public class HotTopicTests
    {
        [Fact]
        public void Dispose_WhileTheHotSearchQueryRuns_Completes()
        {
            HotTopicViewModel viewModel = HotTopicViewModel.GetInstance();
            viewModel.QureData(HotTopicTabs.Weibo);

            Assert.Null(Record.Exception(() => viewModel.Dispose()));
        }
    }
}
