/*
 * Checks that the licence check refuses this machine. Creating TestViewVM fails in its type
 * initializer with a LicenseException inside, and LicenseManager both reports the type invalid and
 * throws.
 */
using System;
using System.ComponentModel;
using Valtevia.ClientCommon;
using Valtevia.ClientCommon.ViewModel;
using Xunit;

namespace Valtevia.Tests
{
    // As the code stands every machine's hardware ID is invalid, so the check refuses this one.
    public class LicenceCheckTests
    {
        [Fact]
        public void CreatingAViewModelFailsWithTheLicenceException()
        {
            TypeInitializationException failure = Assert.Throws<TypeInitializationException>(() => new TestViewVM());
            // The cause is read from InnerException because a failing static initializer reaches
            // the caller wrapped in TypeInitializationException.
            Assert.IsType<LicenseException>(failure.InnerException);
        }

        [Fact]
        public void LicenseManagerRefusesThisMachineBothWays()
        {
            Assert.False(LicenseManager.IsValid(typeof(TestViewVM)));
            Assert.Equal("Invalid", ShareAppData.LicStatus);
            Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(TestViewVM)));
        }
    }
}
