/*
 * Exercises the validation rules directly, with no app running. Each rule is built on its own and
 * its Check is called on values the forms would hold, expecting some to pass and some to fail. The
 * cases cover required-field checks, placeholder checks and format checks.
 */
using System;
using Jalvalia.Models;
using Jalvalia.Validations.Rules;
using Xunit;

namespace Jalvalia.Tests
{
    /// <summary>
    /// The validation rules the forms rest on.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void TheRequiredRuleRefusesNullBlankUnsetAndNamelessValues()
        {
            // The test expects a whitespace-only string to be refused just as null is, so a field
            // holding only spaces counts as empty.
            Assert.False(new IsNotNullOrEmptyRule<string>().Check(null));
            Assert.False(new IsNotNullOrEmptyRule<string>().Check(" "));
            Assert.True(new IsNotNullOrEmptyRule<string>().Check("12 Park Road"));
            // For a non-string type the rule refuses the type's default value. Here a DateTime
            // left at default fails, and a real date passes.
            Assert.False(new IsNotNullOrEmptyRule<DateTime>().Check(default(DateTime)));
            Assert.True(new IsNotNullOrEmptyRule<DateTime>().Check(new DateTime(2026, 11, 2)));
            // A model with no Name set is refused and one with a Name passes. So for these models
            // the rule looks past the instance being non-null.
            Assert.False(new IsNotNullOrEmptyRule<PinCode>().Check(new PinCode()));
            Assert.True(new IsNotNullOrEmptyRule<PinCode>().Check(new PinCode { Name = "411001" }));
            // An InvoiceFileData with nothing set is refused too.
            Assert.False(new IsNotNullOrEmptyRule<InvoiceFileData>().Check(new InvoiceFileData()));
        }

        [Fact]
        public void AFieldStillHoldingItsPlaceholderFailsTheNotEqualRule()
        {
            // The rule is built with the placeholder a picker shows before any choice. Two
            // separate instances with the same Name compare as equal, so the comparison is not by
            // reference.
            Assert.False(new IsNotEqualToRule<State>(new State { Name = "State" }).Check(new State { Name = "State" }));
            Assert.True(new IsNotEqualToRule<State>(new State { Name = "State" }).Check(new State { Name = "Delhi" }));
            // Null fails as well, so an unset field never counts as different from the
            // placeholder.
            Assert.False(new IsNotEqualToRule<State>(new State { Name = "State" }).Check(null));
            Assert.False(new IsNotEqualToRule<District>(new District { Name = "District" }).Check(new District { Name = "District" }));
            Assert.True(new IsNotEqualToRule<City>(new City { Name = "City" }).Check(new City { Name = "Pune" }));
            Assert.False(new IsNotEqualToRule<ProductCategory>(new ProductCategory { Name = "Product Category*" }).Check(new ProductCategory { Name = "Product Category*" }));
            Assert.True(new IsNotEqualToRule<ProductSubCategory>(new ProductSubCategory { Name = "Product Sub Category*" }).Check(new ProductSubCategory { Name = "Split AC" }));
            Assert.True(new IsNotEqualToRule<ProductMaster>(new ProductMaster { Name = "Product Code*" }).Check(new ProductMaster { Name = "Split AC 1 Ton" }));
            // For ExistingProducts the placeholder sits in ProductSubCategory, and an equal value
            // there is refused.
            Assert.False(new IsNotEqualToRule<ExistingProducts>(new ExistingProducts { ProductSubCategory = "Product Item*" }).Check(new ExistingProducts { ProductSubCategory = "Product Item*" }));
        }

        [Fact]
        public void TheFormatRulesAcceptOnlyWellFormedValues()
        {
            // An address without a dot in its domain, or with a space in it, is refused.
            Assert.True(new IsEmailAddressRule<string>().Check("asha@example.com"));
            Assert.False(new IsEmailAddressRule<string>().Check("asha@example"));
            Assert.False(new IsEmailAddressRule<string>().Check("asha example@x.com"));
            // Only digits pass. A dash fails, and so does the empty string.
            Assert.True(new IsNumberRule<string>().Check("9876543210"));
            Assert.False(new IsNumberRule<string>().Check("98765-43210"));
            Assert.False(new IsNumberRule<string>().Check(""));
            // The password needs both letters and digits and no symbols. Letters only or digits
            // only fail. The six-character mix fails while the nine-character one passes, so
            // length counts as well.
            Assert.True(new IsPasswordRule<string>().Check("secret123"));
            Assert.False(new IsPasswordRule<string>().Check("secret12!"));
            Assert.False(new IsPasswordRule<string>().Check("abcdefgh"));
            Assert.False(new IsPasswordRule<string>().Check("12345678"));
            Assert.False(new IsPasswordRule<string>().Check("abc123"));
            // Letters, digits and spaces pass, and a hyphen fails.
            Assert.True(new IsLettersNumbersAndSpacesRule<string>().Check("Asha Rao 2"));
            Assert.False(new IsLettersNumbersAndSpacesRule<string>().Check("Asha-Rao"));
        }
    }
}
