using QuaraTro.SystemDefs.TELVENIA;
using Xunit;

namespace Tests
{
    public class SystemDefsTests
    {
        [Fact]
        public void TypeNamesComeFromTheEmbeddedStrings()
        {
            Assert.False(string.IsNullOrEmpty(TypeCodes.GetLocalizedShortName(TypeCodes.Components.Repeater)));
            Assert.False(string.IsNullOrEmpty(TypeCodes.GetLocalizedShortName(TypeCodes.Central.QuaraTro)));
            Assert.True(TypeCodes.IsSRD(TypeCodes.Components.SRD_OT));
            Assert.False(TypeCodes.IsSRD(TypeCodes.Components.Repeater));
        }
    }
}
