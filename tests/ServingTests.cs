using Xunit;

namespace SynoMex.Tests
{
    public class ServingTests
    {
        [Fact]
        public void CustomersAreServedAndTheSaveKeepsWhatTheyPaid()
        {
            long coins;
            string saveFolder;
            using (var game = new Game())
            {
                Assert.Equal(0, game.Stat("coins"));
                game.Play("wait 90");
                Assert.Contains("Customer x", game.Screen("entities Customer"));
                coins = game.Stat("coins");
                Assert.True(coins > 0);
                Assert.Equal(coins, game.Stat("score"));
                Assert.Equal(coins.ToString(), game.Save()["CoinCount"]);
                saveFolder = game.SaveFolder;
            }
            using (var again = new Game(saveFolder))
                Assert.Equal(coins, again.Stat("coins"));
        }
    }
}
