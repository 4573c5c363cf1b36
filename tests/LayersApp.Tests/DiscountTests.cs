/*
 * Exercises discount exchange in the AR game from three entry points: a QR scan in the inventory,
 * a share link, and direct calls to the discount logic. Coins and items come from playing the
 * treasure hunt, or from CollectCoins with hand-built coin templates. Each refusal the service
 * sends back is checked as a translated alert. The exchanged-discount view model is driven by
 * hand, so its already-used path runs without opening a page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LayersAppV3.Core.Init;
using LayersAppV3.Core.Logic.Interfaces;
using LayersAppV3.Core.ViewModels.AugmentedReality;
using LayersAppV3.Core.ViewModels.Templates;
using LayersDTO.Templating;
using Unity;
using Xunit;

namespace LayersApp.Tests
{
    /// <summary>The AR game's discounts: scanned in the inventory, checked, exchanged for coins and items.</summary>
    public class DiscountTests
    {
        /// <summary>
        /// Discount ids seeded on the service; the trailing comments give what each one costs.
        /// </summary>
        const string CoffeeAndCake = "90000000-0000-4000-8000-000000000001"; // 20 coins and the key
        const string HalfPriceEntry = "90000000-0000-4000-8000-000000000002"; // 30 coins

        [Fact]
        public void CoinsAndKeyAreExchangedForADiscount()
        {
            // The phone signs in before playing, because the later exchange needs a signed-in
            // account.
            var phone = ArTests.OpenArGame(signIn: true);
            ArTests.PlayTreasureHunt(phone);
            phone.Do("tap \"points\"");
            phone.Do("tap \"image inventory\"");
            Assert.Contains("Label \"35\"", phone.Screen);

            phone.Do("tap \"Exchange\"");
            var screen = phone.Do("scan " + QrTests.Qr("https://layers.example/share/discount/" + CoffeeAndCake));
            Assert.Contains("== DiscountDetailPage", screen);
            Assert.Contains("Label \"20\"", screen);
            screen = phone.Do("tap \"Exchange\"");
            Assert.Contains("== DiscountVoucherPage", screen);
            Assert.Contains("Gratis koffie met gebak", screen);
            Assert.Contains("Bakkerij Van de Bilt", screen);

            phone.Do("tap \"Go Back\"");
            screen = phone.Do("answer yes");
            Assert.Contains("== InventoryPage", screen);
            // 35 coins minus the 20 this discount costs leaves 15. The key it also asks for is no
            // longer listed.
            Assert.Contains("Label \"15\"", screen);
            Assert.DoesNotContain("Sleutel", screen); // spent
        }

        [Fact]
        public void DiscountsThatCannotBeUsedSayWhy()
        {
            TestPhone.StartService();
            var phone = TestPhone.Start();
            int before;
            // The error count is taken under a lock before any link is followed, so the later
            // check only looks at errors raised by this test's steps.
            lock (Microsoft.AppCenter.Crashes.Crashes.Errors) before = Microsoft.AppCenter.Crashes.Crashes.Errors.Count;
            var exchange = phone.Do("link https://layers.example/share/discount/" + HalfPriceEntry);
            Assert.Contains(ArTests.Text("NotLoggedIn"), exchange);
            phone.Do("answer ok");
            phone.Do("back");

            phone.Do("tap \"Games\"");
            ArTests.SignIn(phone);
            var screen = phone.Do("link https://layers.example/share/discount/" + HalfPriceEntry);
            Assert.Contains("-- Alert \"" + ArTests.Text("CannotUseDiscount") + "\"", screen);
            Assert.Contains(ArTests.Text("DiscountRequirementsNotMet"), screen); // 402: no coins yet
            phone.Do("answer ok");
            lock (Microsoft.AppCenter.Crashes.Crashes.Errors) // the page stays, with no requirements shown
                Assert.DoesNotContain(Microsoft.AppCenter.Crashes.Crashes.Errors.Skip(before), e => e.Error is NullReferenceException);
            phone.Do("back");
            // A newly generated id is never seeded, so the service answers with the does-not-exist
            // message.
            screen = phone.Do("link https://layers.example/share/discount/" + Guid.NewGuid());
            Assert.Contains(ArTests.Text("DiscountDoesNotExist"), screen); // 410
            phone.Do("answer ok");
            phone.Do("back");

            // 35 coins of the game's coin templates, then the discount is exchanged once: a second time is refused (412).
            var layer = "c1000000-0000-4000-8000-000000000004";
            // Two item-controller templates worth 25 and 10 give 35 coins, more than the 30 the
            // half-price entry costs. They are collected straight through the transaction logic,
            // without playing the game.
            var coins = new List<ArCoinsTransactionViewModel>
            {
                Coins("d4000000-0000-4000-8000-000000000002", 25),
                Coins("d4000000-0000-4000-8000-000000000007", 10)
            };
            Task.Run(() => CoreInit.Container.Resolve<ITransactionLogic>().CollectCoins(coins, layer)).Wait();
            var discounts = CoreInit.Container.Resolve<IDiscountLogic>();
            Assert.Equal("Halve prijs entree", Task.Run(() => discounts.ExchangeAsync(Guid.Parse(HalfPriceEntry))).Result.DiscountName);

            // The view model is resolved from the container and given the already exchanged id,
            // which stands in for opening the voucher page a second time.
            var again = CoreInit.Container.Resolve<DiscountExchangedViewModel>();
            var popped = false;
            again.DiscountId = Guid.Parse(HalfPriceEntry);
            // Reflection sets PopToRoot to a delegate that only records the call. This way the
            // refusal's navigation is observed without a real navigation stack.
            typeof(DiscountExchangedViewModel).GetProperty(nameof(again.PopToRoot)).SetValue(again, (Func<Task>)(() => { popped = true; return Task.CompletedTask; }));
            // OnAppearing is started through phone.Run and not awaited; Look(500) gives it time to
            // raise the alert.
            phone.Run(() => _ = again.OnAppearing());
            screen = phone.Look(500);
            Assert.Contains(ArTests.Text("AlreadyUsedDiscount"), screen);
            phone.Do("answer ok");
            Assert.True(popped);
            // After the 412 refusal, the view model holds no discount.
            Assert.Null(again.Discount);
        }

        [Fact]
        public void ARefusedDiscountOffersNoExchange()
        {
            // This test does not call StartService. A freshly generated id is still unknown to the
            // service, whatever the service holds.
            var phone = TestPhone.Start();
            phone.Do("tap \"Games\"");
            ArTests.SignIn(phone);
            phone.Do("link https://layers.example/share/discount/" + Guid.NewGuid());
            Assert.Contains(ArTests.Text("DiscountDoesNotExist"), phone.Screen);
            phone.Do("answer ok");
            Assert.Contains("== DiscountDetailPage", phone.Screen);
            // After a refusal, no Exchange button is offered, so the rejected discount cannot be
            // retried from this page.
            Assert.DoesNotContain("Tap \"" + ArTests.Text("Exchange") + "\"", phone.Screen);
        }

        /// <summary>
        /// Builds a coin transaction from a minimal item-controller template that holds only an id,
        /// the kind and a COINS record with the amount as text.
        /// </summary>
        static ArCoinsTransactionViewModel Coins(string templateId, int amount) =>
            new ArCoinsTransactionViewModel(new BaseTemplate
            {
                Id = templateId,
                TemplateId = TemplateId.ArItemController,
                Records = new List<TemplateRecord> { new TemplateRecord { Field = TemplateField.COINS, Content = amount.ToString() } }
            });
    }
}
