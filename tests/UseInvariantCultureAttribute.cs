using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Xunit.Sdk;

namespace NationalInstruments.Skyline.AssetPerformanceManagement.Tests
{
    /// <summary>
    /// Runs each test with the invariant culture, so that dates and numbers the service formats or
    /// parses with the current culture read the same on every machine.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    internal sealed class UseInvariantCultureAttribute : BeforeAfterTestAttribute
    {
        private CultureInfo _culture;
        private CultureInfo _uiCulture;

        public override void Before(MethodInfo methodUnderTest)
        {
            _culture = Thread.CurrentThread.CurrentCulture;
            _uiCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        }

        public override void After(MethodInfo methodUnderTest)
        {
            Thread.CurrentThread.CurrentCulture = _culture;
            Thread.CurrentThread.CurrentUICulture = _uiCulture;
        }
    }
}
