/*
 * These tests cover shared building blocks: license evaluation, signature tokens, password
 * policies, access-control lists in string form, serialized time ranges, unavailability windows,
 * the service locator scope, the unique-item priority queue and scheduler trigger data. Each test
 * builds its own objects and checks them through the public calls only. A few tests touch
 * process-wide state, namely the unit-test user mode of LogonData and the current ServiceLocator
 * scope. Those tests switch the state back off or close the scope before they finish, so later
 * tests in the same process start clean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataVaultUnavailability;
using Mivotor.Chromeleon.Common.LicenseManagement;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.AdditionalSettings;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.Trigger;
using Mivotor.Chromeleon.Common.Scheduler.Exceptions;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Serialization;
using ProtoBuf;
using Xunit;

namespace Mivotor.Chromeleon.Common.Tests
{
    public class LicenseEvaluationTests
    {
        [Fact]
        public void NoLicenseGrantsNothing()
        {
            // A LicenseInfo built without arguments stands for having no license at all, so every
            // feature id must report a grant count of zero.
            var info = new LicenseInfo();

            Assert.Equal(LicenseError.NoLicenseAvailable, info.LicenseError);
            Assert.Equal(0, info.GrantedLicense[LicenseFeatures.SdkRuntime]);
            Assert.Empty(info.GrantedLicense.LicenseIds.Where(id => info.GrantedLicense[id] > 0));
        }

        [Fact]
        public void ValidLicensePastItsDateReportsExpired()
        {
            var features = new LicenseFlagAssignments(LicenseFeatures.SdkRuntime);
            // The two infos differ only in an expiry one day before or after now. Both pass
            // LicenseError.None, so the Expired error the first one reports must come from its
            // date, not from that argument.
            var expired = new LicenseInfo("host", 1, DateTimeOffset.Now.AddDays(-1), LicenseError.None, LicenseMode.Demo, features, new LicenseFlagAssignments(), new Version(7, 3));
            var running = new LicenseInfo("host", 1, DateTimeOffset.Now.AddDays(1), LicenseError.None, LicenseMode.Demo, features, new LicenseFlagAssignments(), new Version(7, 3));

            Assert.True(expired.Expired);
            Assert.Equal(LicenseError.Expired, expired.LicenseError);
            Assert.Equal(LicenseError.None, running.LicenseError);
            // SdkRuntime is flagged in the feature assignments, so the unexpired license grants it
            // a count of 1.
            Assert.Equal(1, running.GrantedLicense[LicenseFeatures.SdkRuntime]);
        }
    }

    public class SignatureUserTokenTests
    {
        [Fact]
        public void LockedSignaturePasswordIsNotReportedAsRetired()
        {
            var user = new UserData { Name = "anna" };
            user.SetSignaturePassword("Secret123!");
            user.SignaturePassword.IsLocked = true;
            // The unit-test user mode is switched on only around the token construction and
            // switched off again in finally, so other tests in the same process don't run in it.
            LogonData.SetUnitTestUserMode(true, new UserDatabasePolicies());
            try
            {
                // The correct password is given, so the refusal comes from the lock alone. It must
                // carry the generic UserManagementException status rather than a retired-password
                // code.
                var refusal = Assert.Throws<UserManagementException>(() => new SignatureUserToken(user, "Secret123!"));
                Assert.Equal(UserManagementStatus.UserManagementException, refusal.ErrorCode);
            }
            finally
            {
                LogonData.SetUnitTestUserMode(false, new UserDatabasePolicies());
            }
        }
    }

    public class PasswordRestrictionTests
    {
        /// <summary>
        /// The helper returns the exception that the check must throw; if nothing is thrown,
        /// Assert.Throws fails the test.
        /// </summary>
        static UserManagementException Refusal(UserDatabasePolicies policies, string password)
        {
            return Assert.Throws<UserManagementException>(() => policies.CheckPasswordRestrictions(null, password, false));
        }

        [Fact]
        public void MissingOrShortPasswordIsRefused()
        {
            var policies = new UserDatabasePolicies();

            Assert.Equal(UserManagementResult.InvalidPasswordError, Refusal(policies, null).ErrorCode);
            // Under default policies, five characters are refused and six ("abc123" below) pass.
            // The refusal message must name the configured minimum length.
            var tooShort = Refusal(policies, "abc12");
            Assert.Equal(UserManagementResult.InvalidPasswordError, tooShort.ErrorCode);
            Assert.Contains(policies.MinimalPasswordLength.ToString(), tooShort.Message);
            policies.CheckPasswordRestrictions(null, "abc123", false);
        }

        [Fact]
        public void CharacterSetsMustBeMixed()
        {
            var policies = new UserDatabasePolicies();
            // Two character sets are enabled and both must appear. "abcdefgh" uses only lowercase
            // and is refused, while "abcdefg1" adds a digit and passes.
            policies.PasswordCharacterFlags = policies.CHARSETMASK_LOWERCASE | policies.CHARSETMASK_NUMBERS;
            policies.PasswordCharacterSetCount = 2;

            Assert.Equal(UserManagementResult.InvalidPasswordError, Refusal(policies, "abcdefgh").ErrorCode);
            policies.CheckPasswordRestrictions(null, "abcdefg1", false);
        }
    }

    public class AccessControlListTests
    {
        [Fact]
        public void AclSurvivesItsStringForm()
        {
            var group = new AccessGroup("Analysts", Guid.NewGuid());
            var reviewer = new Role("Reviewer", Guid.NewGuid());
            var admin = new Role("Admin", Guid.NewGuid());
            // The first entry uses the constructor without a type, which reads back as Allow. The
            // second is an explicit Deny.
            var acl = new List<IAccessControlEntry>
            {
                new AccessControlEntry(group, reviewer),
                new AccessControlEntry(group, admin, AccessControlEntryType.Deny)
            };

            var read = AccessControlHelper.StringToAcl(AccessControlHelper.AclToString(acl));

            Assert.Equal(2, read.Count);
            Assert.All(read, entry => Assert.Equal(group.Id, entry.Identity.Id));
            // The round trip keeps the order of the entries as well as their identities and roles.
            Assert.Equal(new[] { reviewer.Id, admin.Id }, read.Select(entry => entry.Role.Id));
            Assert.Equal(new List<AccessControlEntryType> { AccessControlEntryType.Allow, AccessControlEntryType.Deny }, read.Select(entry => entry.EntryType).ToList());
            // A null list is written to a string that reads back as an empty list, not as null.
            Assert.Empty(AccessControlHelper.StringToAcl(AccessControlHelper.AclToString(null)));
        }
    }

    public class TimeRangeTests
    {
        [Fact]
        public void HoursRangeKeepsItsUnitOnTheWire()
        {
            // DeepClone serializes and deserializes in one step, so this checks that the Hours
            // unit survives the wire form: 2 with Hours must still give two hours.
            var read = Serializer.DeepClone(new TimeRange(2, TimeRangeType.Hours));

            Assert.Equal(TimeRangeType.Hours, read.Type);
            Assert.Equal(TimeSpan.FromHours(2), read.ToTimeSpan());
        }
    }

    public class UnavailabilityScheduleTests
    {
        [Fact]
        public void WindowPastMidnightIsStillDownAfterMidnight()
        {
            // The date used is a Monday, so the window opens at 23:00 and runs past midnight.
            // 23:30 Monday and 00:30 Tuesday are down; 02:30 Tuesday is not.
            var schedule = new UnavailabilitySchedule(new[] { DayOfWeek.Monday }, TimeSpan.FromHours(23), TimeSpan.FromHours(3));
            var monday = new DateTime(2024, 1, 15);

            Assert.True(schedule.IsCurrentlyDown(monday.AddHours(23.5)));
            Assert.True(schedule.IsCurrentlyDown(monday.AddHours(24.5)));
            Assert.False(schedule.IsCurrentlyDown(monday.AddHours(26.5)));
        }
    }

    public class ServiceLocatorScopeTests
    {
        public interface IProbe
        {
        }

        /// <summary>
        /// Probe records its disposal so the tests can see when a scope disposes the services it
        /// holds.
        /// </summary>
        class Probe : IProbe, IDisposable
        {
            public bool Disposed;

            public void Dispose()
            {
                Disposed = true;
            }
        }

        [Fact]
        public void OneScopeAtATime()
        {
            var first = new Probe();
            // This scope is never disposed directly. It is closed by the next scope opened below.
            var scope = new ServiceLocatorScope();
            scope.AddService<IProbe>(first);

            Assert.Same(first, ServiceLocator.GetService<IProbe>());
            Assert.Equal(ServiceLocatorStatus.Normal, ServiceLocator.ScopeStatus);

            // A new scope closes the old one and disposes its services.
            using (new ServiceLocatorScope())
            {
                Assert.True(first.Disposed);
                Assert.Null(ServiceLocator.GetService<IProbe>());
                // The closed scope no longer answers for the service it held, not just the static
                // locator.
                Assert.Null(scope.GetService<IProbe>());
            }

            // Once the inner scope is disposed, no scope is active, because the earlier one was
            // already closed.
            Assert.Equal(ServiceLocatorStatus.None, ServiceLocator.ScopeStatus);
        }

        [Fact]
        public void EjectedServiceIsDisposed()
        {
            var probe = new Probe();
            using (var scope = new ServiceLocatorScope())
            {
                scope.AddService<IProbe>(probe);
                // Ejecting both removes the service from the scope and disposes it.
                scope.EjectService<IProbe>();

                Assert.True(probe.Disposed);
                Assert.Null(scope.GetService<IProbe>());
            }
        }
    }

    public class SchedulerQueueTests
    {
        /// <summary>
        /// Jobs are unique by Identifier and ordered by Priority through CompareTo, which
        /// Comparer&lt;Job&gt;.Default picks up for the queue.
        /// </summary>
        class Job : IUniqueItem<string>, IComparable<Job>
        {
            public string Identifier { get; set; }
            public int Priority;

            public int CompareTo(Job other)
            {
                return Priority.CompareTo(other.Priority);
            }

            public object Clone()
            {
                return MemberwiseClone();
            }
        }

        [Fact]
        public void QueueServesHighestPriorityOncePerIdentifier()
        {
            var queue = new UniqueItemPriorityQueue<Job, string>(Comparer<Job>.Default);
            var low = new Job { Identifier = "low", Priority = 1 };
            queue.Enqueue(low);
            queue.Enqueue(new Job { Identifier = "high", Priority = 5 });
            queue.Enqueue(new Job { Identifier = "mid", Priority = 3 });

            // A second item with an existing identifier is refused even when its priority differs.
            Assert.ThrowsAny<Exception>(() => queue.Enqueue(new Job { Identifier = "mid", Priority = 9 }));
            low.Priority = 9;
            // The priority is changed on the queued object itself, and UpdateQueueItem reorders
            // the queue to match: low now has 9, above high's 5.
            queue.UpdateQueueItem(low);

            // Items come out highest priority first: 9, 5, 3.
            Assert.Equal(new[] { "low", "high", "mid" }, new[] { queue.DequeueNext(), queue.DequeueNext(), queue.DequeueNext() }.Select(job => job.Identifier));
            // Dequeuing from an empty queue throws EmptyQueueException rather than returning null.
            Assert.Throws<EmptyQueueException>(() => queue.DequeueNext());
        }
    }

    public class SchedulerTaskDataTests
    {
        [Fact]
        public void WeeklyTriggerWithoutDaysIsNotMoved()
        {
            var trigger = new Weekly { StartBoundry = DateTime.Now.AddDays(-1), Enabled = true };
            ((ScheduleByWeek)trigger.ScheduleType).DaysOfWeek.None();
            var moved = true;
            // The search runs on a background thread with a ten-second join, so a search that
            // never ends fails the test instead of hanging it. Being a background thread, it also
            // can't keep the process alive.
            var search = new Thread(() => moved = StartBoundryUpdater.UpdateCyclicTrigger(trigger, DateTime.Now)) { IsBackground = true };
            search.Start();

            Assert.True(search.Join(TimeSpan.FromSeconds(10)));
            // With no weekdays selected, the updater must report that the trigger was not moved.
            Assert.False(moved);
        }

        [Fact]
        public void BiweeklyTriggerMovesTwoWeeksOverTheYearEnd()
        {
            // The start is a Wednesday at 10:00, repeating every second week on Wednesday. With
            // "now" five seconds past the start, the next start is fourteen days later, across the
            // year end.
            var trigger = new Weekly { StartBoundry = new DateTime(2025, 12, 24, 10, 0, 0), Enabled = true };
            var schedule = (ScheduleByWeek)trigger.ScheduleType;
            schedule.DaysOfWeek.None();
            schedule.DaysOfWeek.Select(DayOfWeek.Wednesday);
            schedule.WeeksInterval = 2;

            Assert.True(StartBoundryUpdater.UpdateCyclicTrigger(trigger, new DateTime(2025, 12, 24, 10, 0, 5)));
            Assert.Equal(new DateTime(2026, 1, 7, 10, 0, 0), trigger.StartBoundry);
        }

        [Fact]
        public void ObjectHandleStatusSurvivesSerialization()
        {
            var handle = new TaskInstanceObjectHandle { ObjectHandleStatus = ObjectHandleStatus.Done };

            // The handle goes through the compressed writer and reader pair, and its status must
            // come back unchanged.
            var read = CmDataReader.DeserializeObjectFromCompressedData<TaskInstanceObjectHandle>(CmDataWriter.SerializeObjectToCompressedData(handle));

            Assert.Equal(ObjectHandleStatus.Done, read.ObjectHandleStatus);
        }

        [Fact]
        public void SmartXSettingsCloneKeepsTicketAndStatus()
        {
            var settings = new SmartXSettings { UniqueTicketIdentifier = "T1", DownloadStatus = InstrumentsItemSubStatus.Done };

            // Clone must copy the ticket identifier and the download status into the new object.
            var clone = (SmartXSettings)settings.Clone();

            Assert.Equal("T1", clone.UniqueTicketIdentifier);
            Assert.Equal(InstrumentsItemSubStatus.Done, clone.DownloadStatus);
        }
    }
}
