/*
 * Exercises the discovery layer against temporary folders and in-memory data. It covers panel-set
 * and control-panel stores that save, list, load, rename and delete objects and notify a
 * subscriber, and owner checks on panels. It also covers service descriptions carried as child
 * elements of ServiceData and read back through helper extensions, endpoint URIs and binding
 * settings built from certificate and binding versions, and equality of service entries. Each
 * store test opens its store on a fresh folder and disposes it at the end, so no test sees
 * another's objects. Listings turns the store's change event into something a test can wait on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Common.Serialization;
using Mivotor.Torrerix.Common.DataVaultUnavailability;
using Mivotor.Torrerix.Common.UserManagement.Logon;
using Mivotor.Torrerix.Discovery.Interfaces;
using Mivotor.Torrerix.Discovery.Interfaces.Storage;
using Xunit;

namespace Embedded.Tests
{
    public class DiscoveryTests
    {
        /// <summary>
        /// Shared logon used for every save, load, rename and delete and for the owner checks. Its
        /// logon name and display name differ, which the owner test relies on.
        /// </summary>
        private static readonly LogonUserData s_User = new LogonUserData(new User("anna", "Anna Berg"), new LogonRole("Operator"));

        /// <summary>
        /// Creates a unique, empty folder under the temp path, named with a GUID in compact form,
        /// so each store starts without objects.
        /// </summary>
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "discovery-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Collects the listings a store hands its subscriber and waits for one that satisfies a condition.</summary>
        private sealed class Listings
        {
            /// <summary>
            /// Every listing received so far, in arrival order. The list itself is the monitor that
            /// OnChanged pulses and WaitFor waits on, so every access happens under its lock.
            /// </summary>
            private readonly List<XElement> m_Items = new List<XElement>();

            /// <summary>
            /// Stores the listing carried in QueryInfo and wakes all waiters so they re-check their
            /// condition. The lock lets this run on any thread.
            /// </summary>
            public void OnChanged(object sender, ObjectsChangedEventArgs e)
            {
                lock (m_Items) { m_Items.Add(e.QueryInfo); Monitor.PulseAll(m_Items); }
            }

            /// <summary>
            /// Returns true as soon as any listing received so far matches, including ones that
            /// arrived before the call; otherwise it waits up to ten seconds in total. Monitor.Wait
            /// releases the lock while sleeping, which lets OnChanged add items. The remaining time
            /// is clamped to zero because Monitor.Wait throws on a negative timeout. Once a wait
            /// times out past the deadline, the final check decides, so a listing that arrived at
            /// the last moment still counts.
            /// </summary>
            public bool WaitFor(Func<XElement, bool> condition)
            {
                DateTime end = DateTime.UtcNow.AddSeconds(10);
                lock (m_Items)
                {
                    while (!m_Items.Any(condition))
                        if (!Monitor.Wait(m_Items, end - DateTime.UtcNow > TimeSpan.Zero ? end - DateTime.UtcNow : TimeSpan.Zero) && DateTime.UtcNow >= end)
                            return m_Items.Any(condition);
                    return true;
                }
            }
        }

        /// <summary>
        /// Reads the Name attribute of each child of a listing, in document order. A child without
        /// that attribute yields null rather than failing.
        /// </summary>
        private static IEnumerable<string> Names(XElement listing)
        {
            return listing.Elements().Select(e => (string)e.Attribute("Name"));
        }

        /// <summary>
        /// Walks one panel set through the store's whole life cycle and checks that the change
        /// notifications follow each step.
        /// </summary>
        [Fact]
        public void PanelSetStoreSavesQueriesLoadsRenamesDeletesAndNotifies()
        {
            using (var store = new PanelSetStorageManager(NewFolder()))
            {
                var listings = new Listings();
                store.ObjectsChanged += listings.OnChanged;
                // The store must deliver a listing to a new subscriber although nothing was saved,
                // and in an empty folder that listing has no children.
                Assert.True(listings.WaitFor(l => !l.Elements().Any()));

                var set = new SinglePanelSetData { Name = "Set1" };
                set.Panels.Add(SinglePanelData.PanelAddress("Pump"));
                // Overrides are keyed by an integer, here 2, and each maps macro names to values,
                // so the round trip below checks a nested dictionary.
                set.MacroOverrides.Add(2, new Dictionary<string, string> { { "Flow", "1.0" } });
                store.SaveObject(s_User, "Set1", set.ToBytes());
                Assert.True(listings.WaitFor(l => Names(l).SequenceEqual(new[] { "Set1" })));
                Assert.Equal(new[] { "Set1" }, Names(store.QueryObjects("*")));

                // Id is never assigned in this test, so equality shows the bytes from ToBytes
                // carry it and Create restores it rather than making a new one.
                var loaded = SinglePanelSetData.Create(store.LoadObject(s_User, "Set1"));
                Assert.Equal(set.Id, loaded.Id);
                // PanelAddress turned the bare panel name into a panel URI, and that full URI is
                // what comes back.
                Assert.Equal(new[] { "cm-panel://host/Pump" }, loaded.Panels);
                Assert.Equal("1.0", loaded.MacroOverrides[2]["Flow"]);

                // Rename and delete are checked through ObjectExists right away, so the test
                // expects them to take effect at once; only the notifications are waited for.
                store.RenameObject(s_User, "Set1", "Set2");
                Assert.True(store.ObjectExists("Set2"));
                store.DeleteObject(s_User, "Set2");
                Assert.False(store.ObjectExists("Set2"));
                // The condition also queries the store, and WaitFor evaluates it under the list's
                // lock, so an empty listing only counts once a direct query agrees.
                Assert.True(listings.WaitFor(l => !l.Elements().Any() && store.QueryObjects("*").IsEmpty));
            }
        }

        /// <summary>
        /// Builds a panel package in memory as a zip of two entries. The name and owner go
        /// unescaped into the Name and Owner values of the metadata entry.
        /// </summary>
        private static byte[] CreatePanx(string name, string owner)
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    Write(zip, "PanelItem.xml", "<CmData><Name value=\"" + name + "\"/><ModuleId value=\"M1\"/><InstrumentCategories value=\"HPLC\"/>" +
                        "<ModuleTypes value=\"Pump\"/><Owner value=\"" + owner + "\"/><LastUpdated value=\"2026-12-01T10:00:00+00:00\"/></CmData>");
                    // Three items, two of them control panels. The second panel's Control has only
                    // refid 1, while the first panel's Control with newref 1 holds the Label, so
                    // reading the second panel shows whether references are resolved.
                    Write(zip, "ControlPanel.xml", "<Root><Item type=\"ControlPanel\" name=\"Main\"><Control refid=\"1\" newref=\"1\"><Label text=\"Flow\"/></Control></Item>" +
                        "<Item type=\"Other\"/><Item type=\"ControlPanel\" name=\"Second\"><Control refid=\"1\"/></Item></Root>");
                }
                // Runs only after the archive is disposed, because disposing writes the zip's
                // central directory. Opening the archive with leaveOpen keeps the stream usable
                // here.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes one entry as UTF-8 text. Disposing the writer closes the entry stream, which must
        /// happen before the next CreateEntry, because a zip in create mode allows one open entry
        /// at a time.
        /// </summary>
        private static void Write(ZipArchive zip, string entry, string text)
        {
            using (var writer = new StreamWriter(zip.CreateEntry(entry).Open(), Encoding.UTF8))
                writer.Write(text);
        }

        /// <summary>
        /// A saved package is listed with its metadata lifted into the listing, and its control
        /// panels are streamed one element per panel.
        /// </summary>
        [Fact]
        public void ControlPanelStoreListsMetadataAndStreamsPanelsWithReferencesResolved()
        {
            using (var store = new PanelStorageManager(NewFolder()))
            {
                store.SaveObject(s_User, "Pump", CreatePanx("Pump", ""));

                XElement panel = store.QueryObjects("*").Element("Panel");
                Assert.Equal("Pump", (string)panel.Attribute("Name"));
                Assert.Equal("M1", (string)panel.Element("ModuleId"));
                // Compared as a parsed DateTimeOffset, so the listing may hold any parseable text
                // form of the time.
                Assert.Equal(new DateTimeOffset(2026, 12, 1, 10, 0, 0, TimeSpan.Zero), DateTimeOffset.Parse(panel.Element("LastUpdated").Value));

                // ToList enumerates the stream once so the result can be indexed.
                var panels = ((IStreamingPanel)store).StreamControlPanelXml("Pump", null).ToList();
                // Only the two items of type ControlPanel appear, in file order; the item of the
                // other type is skipped.
                Assert.Equal(new[] { "Main", "Second" }, panels.Select(p => (string)p.Attribute("name")));
                Assert.Equal("Flow", (string)panels[1].Element("Control").Element("Label").Attribute("text"));
                // An unknown name yields an empty sequence rather than an exception.
                Assert.Empty(((IStreamingPanel)store).StreamControlPanelXml("Missing", null));

                store.RenameObject(s_User, "Pump", "Pump2");
                Assert.True(store.ObjectExists("Pump2") && !store.ObjectExists("Pump"));
            }
        }

        /// <summary>
        /// Owner matching: another owner hides the panel, the logon name matches regardless of
        /// case, and with user mode off the display name matches too.
        /// </summary>
        [Fact]
        public void PanelsOfAnotherOwnerAreHiddenFromTheUser()
        {
            Assert.False(SinglePanelData.Create(CreatePanx("Private", "bob")).AllowsAccessTo(s_User));
            Assert.True(SinglePanelData.Create(CreatePanx("Mine", "ANNA")).AllowsAccessTo(s_User));
            // IsUserModeEnabled is static and shared by the process, so it is set back to true in
            // finally even when the assertion fails.
            LogonData.IsUserModeEnabled = false;
            try
            {
                Assert.True(SinglePanelData.Create(CreatePanx("Mine", "Anna Berg")).AllowsAccessTo(s_User));
            }
            finally
            {
                LogonData.IsUserModeEnabled = true;
            }
        }

        /// <summary>
        /// Describes a data vault the way discovery carries it, with values stored as child
        /// elements of ServiceData under the helper's tags. The procedure list and the
        /// unavailability schedule are serialized to strings first. The schedule holds one period
        /// of twelve hours, and Schema is set so that RawFileInfo can report a version.
        /// </summary>
        private static ServiceInfo CreateVault()
        {
            var vault = new ServiceInfo("Vault1", "net.tcp://labpc:1325/DataVault", true, "data vault");
            vault.ServiceData.SetElementValue(DataAccessDiscoveryHelper.GuidTag, new Guid("6f1d2a3b-0c4d-4e5f-8a9b-0c1d2e3f4a5b"));
            vault.ServiceData.SetElementValue(DataAccessDiscoveryHelper.LoadBalancingTag, "True");
            var procedure = new DiscoveryProcedureInfo { ProcedureUri = new Uri("cm-workflow://labpc/Assay1"), Tags = { "night" } };
            procedure.InstrumentUris.Add(new Uri("cm-instrument://labpc/HPLC1"));
            vault.ServiceData.SetElementValue(DataAccessDiscoveryHelper.ProcedureTag, DataAccessDiscoveryHelper.ProcedureInfoCollectionToString(new[] { procedure }));
            vault.Schema = "7.2.5";
            var schedule = UnavailabilitySchedule.CreateEmptySchedule();
            schedule.Periods.Add(new UnavailabilityPeriod { Start = new DateTimeOffset(2026, 12, 24, 18, 0, 0, TimeSpan.Zero), Duration = TimeSpan.FromHours(12) });
            vault.ServiceData.SetElementValue(DataAccessDiscoveryHelper.UnavailabilityTag, DataAccessDiscoveryHelper.UnavailabilityScheduleToString(schedule));
            return vault;
        }

        /// <summary>
        /// The vault from CreateVault must survive a CmData write and read with every helper
        /// accessor still working. The controller entry must survive a DataContractSerializer round
        /// trip.
        /// </summary>
        [Fact]
        public void ServiceDescriptionRoundTripsThroughCmDataAndDataContractXml()
        {
            var writer = new CmDataWriter();
            writer.Target.WriteObject("Service", CreateVault());
            // The reader is given ServiceInfo in its type list, and ReadKnownObject rebuilds the
            // entry written under the same name.
            ServiceInfo vault = new CmDataReader(writer.XmlDocument, new[] { typeof(ServiceInfo) }).Source.ReadKnownObject<ServiceInfo>("Service");

            Assert.Equal("net.tcp://labpc:1325/DataVault", vault.Address);
            // Host is the address's host name in upper case.
            Assert.Equal("LABPC", vault.Host);
            Assert.Equal(new Guid("6f1d2a3b-0c4d-4e5f-8a9b-0c1d2e3f4a5b"), vault.Id());
            Assert.True(vault.LoadBalancingEnabled());
            // The schema text 7.2.5 is parsed into Version(7, 2, 5).
            Assert.Equal(new Version(7, 2, 5), vault.RawFileInfo().SchemaVersion);
            var procedure = vault.ProcedureInfoCollection().Single();
            Assert.Equal(new[] { new Uri("cm-instrument://labpc/HPLC1") }, procedure.InstrumentUris);
            Assert.Equal(new[] { "night" }, procedure.Tags);
            // State was never set on the procedure, and it reads back as None.
            Assert.Equal("None", procedure.State);
            var period = vault.GetUnavailabilityInfo().Periods.Single();
            Assert.Equal(TimeSpan.FromHours(12), period.Duration);

            var controller = new ServiceInfo("Controller1", "net.tcp://labpc:1325/Controller", true, "controller");
            // The sequence URI contains a space, so it is stored escaped, and
            // RunningSequenceCollection must unescape it to compare equal to the original.
            controller.ServiceData.SetElementValue(InstrumentAccessDiscoveryHelper.SequenceUriTag, Uri.EscapeDataString("cm-sequence://labpc/Run 1"));
            var connection = new ServiceConnectionInfo(ServiceType.InstrumentServer, new[] { controller }) { InvalidationTag = 4 };
            var text = new StringBuilder();
            // The XmlWriter is disposed before the text is read, which flushes any buffered output
            // into the builder.
            using (var xml = XmlWriter.Create(text))
                new DataContractSerializer(typeof(ServiceConnectionInfo)).WriteObject(xml, connection);
            ServiceConnectionInfo back;
            using (var xml = XmlReader.Create(new StringReader(text.ToString())))
                back = (ServiceConnectionInfo)new DataContractSerializer(typeof(ServiceConnectionInfo)).ReadObject(xml);

            Assert.Equal(ServiceType.InstrumentServer, back.ServiceType);
            Assert.Equal(4, back.InvalidationTag);
            Assert.Equal(new[] { new Uri("cm-sequence://labpc/Run 1") }, back.Services.Single().RunningSequenceCollection());
        }

        [Fact]
        public void EndpointUrisAndSettingsForAHost()
        {
            Assert.Equal(new Uri("net.tcp://labpc:1325/SubscriptionManagerV2"),
                Addressing.SubscriptionManagerServiceUri("labpc", Addressing.CertificateVersions.V2, Addressing.DiscoveryBindingVersions.V3));
            Assert.Equal(new Uri("net.tcp://labpc:1325/Console7"), Addressing.ConsoleUri("labpc", "7"));

            // With all certificate versions allowed, three settings come back: the V2 path with V2
            // certificates, then the Zip and plain paths, both with V1.
            var settings = Addressing.AllowedDomainItemStorageManagerSettings("labpc", Addressing.CertificateVersions.All).ToList();
            Assert.Equal(new[] { "/DomainItemStorageManagerV2", "/DomainItemStorageManagerZip", "/DomainItemStorageManager" },
                settings.Select(s => s.Uri.AbsolutePath));
            Assert.Equal(new[] { Addressing.CertificateVersions.V2, Addressing.CertificateVersions.V1, Addressing.CertificateVersions.V1 },
                settings.Select(s => s.CertVersions).ToArray());
            // Both calls build the publisher's bindings (the second from the cache) and agree.
            var first = Addressing.AllowedConfirmingPublisherSettings("labpc", Addressing.CertificateVersions.V1).ToList();
            var second = Addressing.AllowedConfirmingPublisherSettings("labpc", Addressing.CertificateVersions.V1).ToList();
            // With V1 certificates the publisher offers two settings, and Same below checks
            // identity, not equality.
            Assert.Equal(2, first.Count);
            Assert.Same(first[0].Binding, second[0].Binding);
        }

        /// <summary>
        /// Each call names a combination of versions the addressing helpers do not serve, and each
        /// must throw.
        /// </summary>
        [Fact]
        public void UnsupportedCertificateOrBindingCombinationsAreRejected()
        {
            Assert.Throws<ArgumentException>(() => Addressing.SubscriptionManager3Path(Addressing.CertificateVersions.V1, Addressing.DiscoveryBindingVersions.V1));
            Assert.Throws<ArgumentException>(() => Addressing.ConfirmingPublisherPath(Addressing.CertificateVersions.V2, Addressing.DiscoveryBindingVersions.V1));
            Assert.Throws<ArgumentException>(() => Addressing.Certificate(Addressing.CertificateVersions.All));
            // Assert.Throws matches the exact type, so an empty host must raise
            // ArgumentNullException itself, not just any ArgumentException.
            Assert.Throws<ArgumentNullException>(() => Addressing.ConsoleUri("", "1"));
        }

        /// <summary>
        /// With null as the second argument, creating a proxy fails with SecurityException for
        /// every setting, whatever its certificate version.
        /// </summary>
        [Fact]
        public void CertificateSecuredStoreProxyIsRefusedWithoutALicence()
        {
            var settings = Addressing.AllowedDomainItemStorageManagerSettings("labpc", Addressing.CertificateVersions.All);
            foreach (var setting in settings)
                Assert.Throws<SecurityException>(() => Addressing.CreateDomainItemStorageManager(setting, null));
        }

        /// <summary>
        /// Id is the only accessor here that throws, and its message tells a missing tag from an
        /// unparsable one. The other accessors report a missing entry as null, empty or false.
        /// </summary>
        [Fact]
        public void MissingOrInvalidDiscoveryInfoIsReportedAsXmlErrors()
        {
            var service = new ServiceInfo("Vault", "net.tcp://labpc/Vault", true, "");
            Assert.Equal("External storages must include Id attribute", Assert.Throws<XmlException>(() => service.Id()).Message);
            service.ServiceData.SetElementValue(DataAccessDiscoveryHelper.GuidTag, "not-a-guid");
            Assert.Equal("The id attribute must be a non-empty string", Assert.Throws<XmlException>(() => service.Id()).Message);
            Assert.Null(service.RawFileInfo());
            Assert.Null(service.GetUnavailabilityInfo());
            Assert.Empty(service.ProcedureInfoCollection());
            Assert.False(service.IsControllerVault());
        }

        /// <summary>
        /// Entries that are present but marked null differ from missing ones: the unavailability
        /// info is a schedule with no periods instead of null.
        /// </summary>
        [Fact]
        public void NullMarkedDiscoveryEntriesReadAsEmptyOrNull()
        {
            var service = new ServiceInfo("Vault", "net.tcp://labpc/Vault", true, "");
            service.ServiceData.SetElementValue(DataAccessDiscoveryHelper.ProcedureTag, "<CmData><InfoList null=\"true\"/></CmData>");
            service.ServiceData.SetElementValue(DataAccessDiscoveryHelper.RawFileTag, "<CmData><RawFileInfoList null=\"true\"/></CmData>");
            service.ServiceData.SetElementValue(DataAccessDiscoveryHelper.UnavailabilityTag, "<CmData><Unavailability null=\"true\"/></CmData>");
            Assert.Empty(service.ProcedureInfoCollection());
            Assert.Null(service.RawFileInfo());
            Assert.Empty(service.GetUnavailabilityInfo().Periods);
        }

        /// <summary>
        /// Writes a connection info, then uses XPath on the written document to replace the stored
        /// service type with a name the enum lacks.
        /// </summary>
        [Fact]
        public void ServiceTypeUnknownToThisVersionReadsAsUnknownEnumValue()
        {
            var writer = new CmDataWriter();
            writer.Target.WriteObject("C", new ServiceConnectionInfo(ServiceType.DataVault) { InvalidationTag = 3 });
            writer.XmlDocument.SelectSingleNode("CmData/C/ServiceType/Value/@value").Value = "Robot";
            var info = new CmDataReader(writer.XmlDocument, new[] { typeof(ServiceConnectionInfo) }).Source.ReadKnownObject<ServiceConnectionInfo>("C");
            // The unknown name maps to UnknownEnumValue instead of failing, and the other fields
            // are still read.
            Assert.Equal(ServiceType.UnknownEnumValue, info.ServiceType);
            Assert.Equal(3, info.InvalidationTag);
            // OldestRecordTime was never set, so it keeps DateTimeOffset.MinValue.
            Assert.Equal(DateTimeOffset.MinValue, info.OldestRecordTime);
        }

        /// <summary>
        /// Without a canonical-host flag, the comparer treats the loopback name and the numeric
        /// loopback address as one host when the path matches. Setting IsHostCanonical in
        /// ServiceData turns that off.
        /// </summary>
        [Fact]
        public void LocalNamesOfOneServiceCompareEqualUnlessTheHostIsCanonical()
        {
            var comparer = new ServiceInfoComparer();
            var byName = new ServiceInfo("s", "net.tcp://localhost:1325/Vault", true, "");
            var byAddress = new ServiceInfo("s", "net.tcp://127.0.0.1:1325/Vault", true, "");
            var otherPath = new ServiceInfo("s", "net.tcp://localhost:1325/Other", true, "");
            Assert.True(comparer.Equals(byName, byAddress));
            Assert.False(comparer.Equals(byName, otherPath));
            // The numeric address is flagged as a poorly specified host.
            Assert.True(byAddress.HasPoorlySpecifiedHost);

            var canonical = new ServiceInfo("s", "net.tcp://127.0.0.1:1325/Vault", new XElement("ServiceData", new XElement("IsHostCanonical", true)));
            Assert.False(comparer.Equals(byName, canonical));
            // Two nulls compare equal.
            Assert.True(new ServiceInfoComparer().Equals(null, null));
        }

        /// <summary>
        /// The type converter's property list must start with these four display names in this
        /// order, and the first property reads the set's Name.
        /// </summary>
        [Fact]
        public void PanelSetPropertiesShowLocalizedNamesInTheirOrder()
        {
            var set = new SinglePanelSetData { Name = "Set1" };
            var properties = System.ComponentModel.TypeDescriptor.GetConverter(set).GetProperties(set).Cast<System.ComponentModel.PropertyDescriptor>().ToList();
            Assert.Equal(new[] { "Name", "ePanels", "Compatible With", "Preferred on" }, properties.Take(4).Select(p => p.DisplayName));
            Assert.Equal("Set1", properties[0].GetValue(set));
        }
    }
}
