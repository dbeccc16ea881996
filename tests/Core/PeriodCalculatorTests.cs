using System;
using VALVIVEX.Norroza.M1.Mobile.Common.UI.ViewModels;
using Xunit;

namespace VALVIVEX.Norroza.M1.Mobile.Tests.Core
{
    /// <summary>
    /// PeriodCalculator: the start of the period the patient details load (To minus the chosen period).
    /// </summary>
    public class PeriodCalculatorTests
    {
        [Fact]
        public void Substract_GoesBackByThePeriodsMonths()
        {
            // 30 August minus nine months is 30 November 2015, with the time of day kept.
            Assert.Equal(new DateTime(2015, 11, 30, 14, 5, 9), PeriodCalculator.Substract(new DateTime(2016, 8, 30, 14, 5, 9), Period.NineMonth));
        }

        [Fact]
        public void Substract_UnknownPeriodName_GoesBackThreeMonths()
        {
            // An unknown name goes back three months: 31 August gives 31 May.
            Assert.Equal(new DateTime(2016, 5, 31), PeriodCalculator.Substract(new DateTime(2016, 8, 31), "NoSuchPeriod"));
        }
    }
}
