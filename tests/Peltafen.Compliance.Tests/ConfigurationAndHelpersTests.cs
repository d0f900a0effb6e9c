/*
 * Tests configuration and helper code that works without stored data: layered appsettings loading,
 * the key vault switch, the settings writer, content-root lookup, entity-history UI settings,
 * feature value text, culture and JSON helpers, SQL command logging, claim replacement and
 * identification normalization. Tests that change process-wide state (environment variables,
 * files, the current UI culture, Console.Error) restore it in finally blocks, so later tests see
 * the usual values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using Abp;
using Abp.Application.Features;
using Abp.Configuration;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Localization;
using Abp.Logging;
using Abp.Runtime.Validation;
using Abp.UI.Inputs;
using Azure.Extensions.AspNetCore.Configuration.Secrets;
using Castle.Core.Logging;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Peltafen.Compliance.Authorization.Users;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Debugging;
using Peltafen.Compliance.Documents;
using Peltafen.Compliance.EntityHistory;
using Peltafen.Compliance.Features;
using Peltafen.Compliance.Identity;
using Peltafen.Compliance.Json;
using Peltafen.Compliance.Localization;
using Peltafen.Compliance.People;
using Peltafen.Compliance.Web;
using Xunit;

namespace Peltafen.Compliance.Tests
{
    public class ConfigurationAndHelpersTests : ComplianceTestBase
    {
        [Fact]
        public void AppConfigurations_merges_environment_file_and_variables_over_appsettings()
        {
            // A fresh temporary folder keeps these appsettings files apart from the one in the
            // test output folder.
            var folder = Directory.CreateTempSubdirectory("appconfigurations").FullName;
            try
            {
                File.WriteAllText(Path.Combine(folder, "appsettings.json"), "{\"App\":{\"Name\":\"base\",\"Kept\":\"yes\",\"FromEnv\":\"file\"}}");
                File.WriteAllText(Path.Combine(folder, "appsettings.Staging.json"), "{\"App\":{\"Name\":\"staging\"}}");
                // A double underscore maps to the colon separator in environment-variable
                // configuration, so this variable overrides App:FromEnv from both files.
                Environment.SetEnvironmentVariable("App__FromEnv", "variable");

                // Expected layering is base file, then the Staging file, then environment
                // variables. Name comes from Staging, Kept survives from the base and FromEnv
                // comes from the variable.
                var staging = AppConfigurations.Get(folder, "Staging");
                Assert.Equal("staging", staging["App:Name"]);
                Assert.Equal("yes", staging["App:Kept"]);
                Assert.Equal("variable", staging["App:FromEnv"]);
                // With no environment name, only the base file supplies Name.
                Assert.Equal("base", AppConfigurations.Get(folder)["App:Name"]);
            }
            finally
            {
                // Setting the variable to null removes it from the process again.
                Environment.SetEnvironmentVariable("App__FromEnv", null);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void Key_vault_source_is_added_only_when_enabled()
        {
            // Builds the settings the configurer reads. Only the IsEnabled flag differs between
            // the two calls.
            IConfigurationRoot Settings(string isEnabled) => new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Configuration:AzureKeyVault:IsEnabled"] = isEnabled,
                ["Configuration:AzureKeyVault:Url"] = "https://compliance.vault.azure.net/"
            }).Build();
            var builder = new ConfigurationBuilder();

            new AppAzureKeyVaultConfigurer().Configure(builder, Settings("false"));
            // The same builder is reused, so after the enabled call exactly one source in total
            // proves that the disabled call added nothing.
            Assert.Empty(builder.Sources);
            new AppAzureKeyVaultConfigurer().Configure(builder, Settings("true"));
            Assert.IsType<AzureKeyVaultConfigurationSource>(Assert.Single(builder.Sources));
        }

        [Fact]
        public void Writer_value_is_read_back_through_the_accessor()
        {
            // The writer changes appsettings.json in the output folder. Its content is saved first
            // and restored afterwards, or the file is deleted if it did not exist before.
            var filePath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
            var original = File.Exists(filePath) ? File.ReadAllText(filePath) : null;
            try
            {
                // A random value shows the accessor sees this write and not a value left over from
                // an earlier run.
                var value = Guid.NewGuid().ToString("N");
                Resolve<IAppConfigurationWriter>().Write("Test:Section:Key", value);
                Assert.Equal(value, Resolve<IAppConfigurationAccessor>().Configuration["Test:Section:Key"]);
            }
            finally
            {
                if (original == null)
                {
                    File.Delete(filePath);
                }
                else
                {
                    File.WriteAllText(filePath, original);
                }
            }
        }

        [Fact]
        public void Content_root_holds_the_solution()
        {
            // The root must hold the solution file and contain the test output folder.
            var root = WebContentDirectoryFinder.CalculateContentRootFolder();
            Assert.True(File.Exists(Path.Combine(root, "Peltafen.Compliance.sln")));
            Assert.StartsWith(root, AppContext.BaseDirectory);
        }

        [Fact]
        public void Entity_history_config_lists_the_tracked_types_a_selector_matches()
        {
            var configuration = Resolve<IAbpStartupConfiguration>();
            // Single fails unless the provider is registered exactly once.
            var provider = configuration.CustomConfigProviders.OfType<EntityHistoryConfigProvider>().Single();
            // The provider context needs an IoC scope. Disposing it releases whatever was resolved
            // through it.
            using var scope = Resolve<IIocResolver>().CreateScope();
            var context = new CustomConfigProviderContext(scope);

            // With no auditing selectors yet, entity history is off and the list is empty.
            var before = (EntityHistoryUiSetting)provider.GetConfig(context)["enabledEntities"];
            Assert.False(before.IsEnabled);
            Assert.Empty(before.EnabledEntities);

            // The selector also matches string, but the expected list holds only User and Document
            // in that order, so a non-entity type must not appear.
            configuration.Auditing.Selectors.Add(new NamedTypeSelector("Tracked", t => t == typeof(User) || t == typeof(Document) || t == typeof(string)));
            var after = (EntityHistoryUiSetting)provider.GetConfig(context)["enabledEntities"];
            Assert.True(after.IsEnabled);
            Assert.Equal(new[] { typeof(User).FullName, typeof(Document).FullName }, after.EnabledEntities);
        }

        [Fact]
        public void Feature_value_text_is_empty_when_invalid_and_localized_for_selections()
        {
            var localizationContext = new LocalizationContext(Resolve<ILocalizationManager>());
            // For MaxUserCount, a non-numeric value gives an empty string, a number is echoed, and
            // the default value shows as 0.
            var maxUserCount = Resolve<IFeatureManager>().Get(AppFeatures.MaxUserCount);
            Assert.Equal(string.Empty, maxUserCount.GetValueText("not a number", localizationContext));
            Assert.Equal("25", maxUserCount.GetValueText("25", localizationContext));
            Assert.Equal("0", maxUserCount.GetValueText(maxUserCount.DefaultValue, localizationContext));

            // A combobox feature with a single item, dash, labelled by a localizable string from
            // the app's localization source.
            var combo = new Feature("Test.Combo", "dash", inputType: new ComboboxInputType(
                new StaticLocalizableComboboxItemSource(new LocalizableComboboxItem("dash", new LocalizableString("Dashboard", ComplianceConsts.LocalizationSourceName)))));
            var previous = CultureInfo.CurrentUICulture;
            try
            {
                // Under Spanish, the label of dash is Panel, and a value that matches no item
                // gives an empty string.
                CultureInfo.CurrentUICulture = new CultureInfo("es");
                Assert.Equal("Panel", combo.GetValueText("dash", localizationContext));
                Assert.Equal(string.Empty, combo.GetValueText("NotAnItem", localizationContext));
            }
            finally
            {
                CultureInfo.CurrentUICulture = previous;
            }
        }

        [Fact]
        public void Culture_helper_and_json_converters()
        {
            Assert.Equal("es-AR", CultureHelper.GetCultureInfoByChecking("es-AR").Name);
            var previous = CultureInfo.CurrentUICulture;
            try
            {
                // IsRtl follows the current UI culture: Arabic reads right to left, Spanish does
                // not.
                CultureInfo.CurrentUICulture = new CultureInfo("ar-SA");
                Assert.True(CultureHelper.IsRtl);
                CultureInfo.CurrentUICulture = new CultureInfo("es-AR");
                Assert.False(CultureHelper.IsRtl);
            }
            finally
            {
                CultureInfo.CurrentUICulture = previous;
            }

            var converter = new TimeSpanToJsonStringConverter();
            // The span has days, hours, minutes, seconds and milliseconds. The converter writes it
            // as a JSON string (leading quote) and reads back the same value.
            var span = new TimeSpan(3, 4, 5, 6, 7);
            var json = JsonConvert.SerializeObject(span, converter);
            Assert.StartsWith("\"", json);
            Assert.Equal(span, JsonConvert.DeserializeObject<TimeSpan>(json, converter));

            // With the factory registered, an anonymous object still serializes to its plain form.
            var options = new System.Text.Json.JsonSerializerOptions { Converters = { new OptOutJsonConverterFactory() } };
            Assert.Equal("{\"A\":1}", System.Text.Json.JsonSerializer.Serialize(new { A = 1 }, options));
        }

        [Fact]
        public void WriteCommand_logs_by_severity()
        {
            var logger = new RecordingLogger();
            // The command has no connection; WriteCommand needs only its text and parameters.
            using var command = new SqliteCommand("SELECT * FROM People WHERE Id = @id");
            command.Parameters.AddWithValue("@id", 42);

            // With no severity the entry is logged at Debug. Each later call maps its severity to
            // the matching logger level.
            logger.WriteCommand(command, "debug");
            logger.WriteCommand(command, "info", LogSeverity.Info);
            logger.WriteCommand(command, "warn", LogSeverity.Warn);
            logger.WriteCommand(command, "error", LogSeverity.Error);
            Assert.Equal(new[] { LoggerLevel.Debug, LoggerLevel.Info, LoggerLevel.Warn, LoggerLevel.Error }, logger.Entries.Select(e => e.Level));
            // Every message holds the SQL text and each parameter written as name: value.
            Assert.All(logger.Entries, e => Assert.Contains("WHERE Id = @id", e.Message));
            Assert.All(logger.Entries, e => Assert.Contains("@id: 42", e.Message));

            // Fatal goes to standard error rather than the logger, so Console.Error is swapped for
            // a StringWriter and then restored.
            var previousError = Console.Error;
            var error = new StringWriter();
            try
            {
                Console.SetError(error);
                logger.WriteCommand(command, "fatal", LogSeverity.Fatal);
            }
            finally
            {
                Console.SetError(previousError);
            }

            // Still four entries, because the fatal call added none to the logger.
            Assert.Equal(4, logger.Entries.Count);
            // The error output carries the label with a colon and the parameter value.
            Assert.Contains("fatal:", error.ToString());
            Assert.Contains("@id: 42", error.ToString());
        }

        [Fact]
        public void Claims_identifications_and_debug_flag()
        {
            var claims = new[] { new Claim("name", "a"), new Claim("role", "x"), new Claim("name", "b") };
            // Every claim of the given type is replaced in place: both name claims become c, and
            // the role claim keeps its position and value.
            var replaced = claims.ReplaceClaim(new Claim("name", "c")).ToList();
            Assert.Equal(new[] { "c", "x", "c" }, replaced.Select(c => c.Value));
            // When no claim has the new type, the sequence comes back unchanged; the new claim is
            // not appended.
            Assert.Equal(claims, claims.ReplaceClaim(new Claim("email", "e@x")));

            // Dots and the dash are dropped and the digits are kept in order.
            Assert.Equal("201234567", Person.NormalizeIdentification("20.123.456-7"));

            // IsDebug must equal whether the assembly was built with the JIT optimizer disabled; a
            // missing attribute counts as false.
            var debuggable = typeof(DebugHelper).Assembly.GetCustomAttribute<DebuggableAttribute>();
            Assert.Equal(debuggable?.IsJITOptimizerDisabled == true, DebugHelper.IsDebug);
        }

        /// <summary>
        /// Keeps every entry from Debug upward in memory as a level and message pair, so tests can
        /// assert on what was logged.
        /// </summary>
        private class RecordingLogger : LevelFilteredLogger
        {
            public List<(LoggerLevel Level, string Message)> Entries { get; } = new List<(LoggerLevel, string)>();

            public RecordingLogger() : base(LoggerLevel.Debug)
            {
            }

            /// <summary>
            /// Child loggers return this instance, so all entries land in one list.
            /// </summary>
            public override ILogger CreateChildLogger(string loggerName)
            {
                return this;
            }

            protected override void Log(LoggerLevel loggerLevel, string loggerName, string message, Exception exception)
            {
                Entries.Add((loggerLevel, message));
            }
        }
    }
}
