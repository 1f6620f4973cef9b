using System;
using Brimerel.Chromeleon;
using Xunit;

namespace Embedded.Tests
{
    public class ProductInfoTests
    {
        [Fact]
        public void VersionIsParsedFromVersionStringAndDataLayerVersionStandsApart()
        {
            Assert.Equal(Version.Parse(ProductInfo.VersionString), ProductInfo.Version);
            Assert.Equal(new Version(7, 2, 5, 17), ProductInfo.DataLayerVersion);
            // DataLayerVersion is fixed on its own and must never follow the product version.
            Assert.NotEqual(ProductInfo.Version, ProductInfo.DataLayerVersion);
        }
    }
}
