/*
 * Tests that the static ShowKeyword switch raises ShowKeywordStateChanged with the new value only
 * when the value actually changes.
 */
using System;
using System.Collections.Generic;
using QuariVik.ApplicationSpecific.EditModeSupport;
using Xunit;

namespace QuariVik.Tests
{
    public class TranslateInfoProviderTests
    {
        [Fact]
        public void ShowKeyword_RaisesStateChangedOnlyWhenItChanges()
        {
            var states = new List<bool>();
            EventHandler<bool> handler = (sender, state) => states.Add(state);
            TranslateInfoProvider.ShowKeywordStateChanged += handler;
            try
            {
                TranslateInfoProvider.ShowKeyword = true;
                // The second true is no change, so only one true is recorded.
                TranslateInfoProvider.ShowKeyword = true;
                Assert.True(TranslateInfoProvider.ShowKeyword);
                TranslateInfoProvider.ShowKeyword = false;
                Assert.Equal(new[] { true, false }, states);
            }
            finally
            {
                // The switch is static, so the handler is removed and the switch is reset to keep
                // the state out of other tests.
                TranslateInfoProvider.ShowKeywordStateChanged -= handler;
                TranslateInfoProvider.ShowKeyword = false;
            }
        }
    }
}
