/*
 * Checks the code-rule engine, built from five interceptors over an in-memory seed store, by
 * generating codes from rule strings. Intercept turns a rule into a generator, and Generate fills
 * it from a context whose login user carries the employee serial number, while the store hands out
 * counter values. The tests cover padding and cutting of the seed and employee parts, one counter
 * per key, literal text passing through, unknown tokens being refused and the first registered
 * interceptor claiming a fragment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xunit;
using ZalvoLio.CodeRule;
using ZalvoLio.Frame.CodeRule;
using ZalvoLio.Frame.CodeRule.ExtentionMethods;
using ZalvoLio.Frame.CodeRule.Generators;
using ZalvoLio.Model;

namespace ZalvoLio.Tests
{
    /// <summary>
    /// The code-rule engine (ZalvoLio.Frame.CodeRule, in 091): how a serial number is built from a
    /// rule string ("&lt;Date:..&gt;", literal text, "&lt;Employee:..&gt;", "&lt;Seed:key:width&gt;")
    /// and a seed store, and how the seed increments per key.
    /// </summary>
    public class CodeRuleTests
    {
        /// <summary>Seed store in memory: each key counts 1, 2, 3... like spCRM_GetBillSN.</summary>
        private class MemorySeedStore : ISeedStore
        {
            /// <summary>
            /// Public, so that tests can preset a counter and check that none was taken.
            /// </summary>
            public readonly Dictionary<string, int> Seeds = new Dictionary<string, int>();

            public int NextSeed(string seedKey)
            {
                int sn;
                // For an unknown key TryGetValue leaves sn at 0, so the first seed is 1; a preset
                // of 1233 gives 1234.
                Seeds.TryGetValue(seedKey, out sn);
                Seeds[seedKey] = ++sn;
                return sn;
            }
        }

        /// <summary>The interceptors in the order CodeGenerate registers them, over the given store.</summary>
        private static CodeRuleInterceptor Engine(ISeedStore store)
        {
            // The order matters, because the first registered interceptor that accepts a fragment
            // handles it.
            return new CodeRuleInterceptor()
                .RegisterInterceptor(new DateTimeCodeGeneratorInterceptor())
                .RegisterInterceptor(new LiteralCodeGeneratorInterceptor())
                .RegisterInterceptor(new SeedCodeGeneratorInterceptor(store))
                .RegisterInterceptor(new DepCodeGeneratorInterceptor())
                .RegisterInterceptor(new EmployeeCodeGeneratorInterceptor());
        }

        private static GenerateContext Context(string employeeSerialNumber)
        {
            // The serial number may be null, and some tests pass no context at all.
            return new GenerateContext
            {
                Target = new GenerateContextTarget { CurUserLoginInfo = new LoginUserInfo { SerialNumber = employeeSerialNumber } }
            };
        }

        [Fact]
        public void Code_joins_date_literal_employee_and_padded_seed()
        {
            var store = new MemorySeedStore();
            string month = DateTime.Now.ToString("yyyyMM", CultureInfo.InvariantCulture);
            // With serial "7", the employee part at width 3 pads to "007", and the key's first
            // seed at width 4 gives "0001"; the text between tokens is copied unchanged.
            string code = Engine(store)
                .Intercept("<Date:yyyyMM>-FY-<Employee:CurUserLoginInfo.SerialNumber:3>-<Seed:Fee_0_x:4>")
                .Generate(Context("7"));
            Assert.Equal(month + "-FY-007-0001", code);
        }

        [Fact]
        public void Seed_increments_per_key_and_is_not_cut_past_its_width()
        {
            var store = new MemorySeedStore();
            var engine = Engine(store);
            Assert.Equal("A001", engine.Intercept("A<Seed:k1:3>").Generate(Context(null)));
            Assert.Equal("A002", engine.Intercept("A<Seed:k1:3>").Generate(Context(null)));
            // another key has its own counter
            Assert.Equal("B001", engine.Intercept("B<Seed:k2:3>").Generate(Context(null)));
            // each Generate takes a new seed, even on one generator
            var gen = engine.Intercept("<Seed:k2>");
            // With no width the seed comes out three digits here. The generator is reused, yet
            // each Generate draws a new value from the store: 2, then 3.
            Assert.Equal("002", gen.Generate(null));
            Assert.Equal("003", gen.Generate(null));
            store.Seeds["k3"] = 1233;
            // The width is only a minimum: 1234 at width 2 stays "1234".
            Assert.Equal("1234", engine.Intercept("<Seed:k3:2>").Generate(null));
        }

        [Fact]
        public void Placeholder_and_separators_pass_through_and_take_no_seed()
        {
            // SerialNumberRuleManager.BuildSerialNumber puts "%seed%" in the counter slot to find it again
            var store = new MemorySeedStore();
            string day = DateTime.Now.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
            // "%seed%" is not a token, so it passes through as literal text and the store stays
            // empty.
            Assert.Equal(day + "-%seed%", Engine(store).Intercept("<Date:yyyy/MM/dd>-%seed%").Generate(Context("1")));
            Assert.Empty(store.Seeds);
        }

        [Fact]
        public void Employee_code_pads_cuts_or_zeroes()
        {
            var engine = Engine(new MemorySeedStore());
            // "12345" at width 3 keeps its first three digits. The lower-case "employee" is still
            // matched, a null serial with no width gives "00", and a null context gives zeros of
            // the given width.
            Assert.Equal("123", engine.Intercept("<Employee:CurUserLoginInfo.SerialNumber:3>").Generate(Context("12345")));
            Assert.Equal("00", engine.Intercept("<employee:CurUserLoginInfo.SerialNumber>").Generate(Context(null)));
            Assert.Equal("0000", engine.Intercept("<Employee:CurUserLoginInfo.SerialNumber:4>").Generate(null));
        }

        [Fact]
        public void Unknown_token_is_refused()
        {
            var engine = Engine(new MemorySeedStore());
            // IsMatch reports whether every token is known without building anything, whereas
            // Intercept throws on an unknown token; an empty rule yields an empty code.
            Assert.False(engine.IsMatch("AB-<Foo:1>"));
            Assert.True(engine.IsMatch("AB-<Seed:k:3>"));
            Assert.Throws<NotSupportedException>(() => engine.Intercept("AB-<Foo:1>"));
            Assert.Equal(string.Empty, engine.Intercept(string.Empty).Generate(null));
        }

        [Fact]
        public void First_registered_interceptor_claims_a_fragment()
        {
            var both = new CodeRuleInterceptor()
                .RegisterInterceptor(new DepCodeGeneratorInterceptor())
                .RegisterInterceptor(new DateTimeCodeGeneratorInterceptor());
            // Department, registered before DateTime, claims the fragment and writes its argument
            // "XS".
            Assert.Equal("XS", both.Intercept("<Department:XS>").Generate(null));
        }

        [Fact]
        public void Seed_key_must_be_given()
        {
            Assert.Throws<ArgumentException>(() => Check.MustNotNullAndNotWhiteSpace(" ", "种子键"));
            // An empty key between the colons fails the same way Check fails on blank text.
            Assert.Throws<ArgumentException>(() => Engine(new MemorySeedStore()).Intercept("<Seed::3>"));
        }
    }
}
