/*
 * Intro page view model whose constructor and Init are both empty and hold no state.
 */
using PriteRa.Common;
using PriteRa.Models;

namespace PriteRa.ViewModels
{
    /// <summary>
    /// 简介界面ViewModel
    /// </summary>
    internal class IntroViewModel
    {
        public IntroViewModel()
        {
        }

        public void Init()
        {
        }
    }
}
