/*
 * Exercises the processing method creation wizard's context on a data vault without showing the
 * wizard. Each helper opens its own cache session, so what one step commits is read back by the
 * next step as a separate client would read it. The context creates the method under the folder it
 * is given, in a transaction of its own. The tests check that the name is trimmed, that a method
 * of the same name is replaced, and that names are validated when replacing is off.
 */
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.DataItems.Tests;
using Mivotor.Chromeleon.UserInterface.CommonControls.ProcessingMethodControls.ProcessingMethodCreationWizard;
using Xunit;

namespace Mivotor.Chromeleon.SequenceEditorControl.Tests
{
    /// <summary>The processing method wizard's context (038) on a data vault: what it creates, another client reads.</summary>
    public class ProcessingMethodWizardTests : IDisposable
    {
        private readonly DataVault m_Vault = new DataVault();

        public void Dispose()
        {
            m_Vault.Dispose();
        }

        /// <summary>
        /// Creates and commits a subfolder of the vault root and returns only its URL for later
        /// sessions.
        /// </summary>
        private Uri CreateFolder()
        {
            using (m_Vault.OpenCache())
            using (var scope = new CacheTransactionScope())
            {
                var folder = new SubFolder("Methods", ItemCache.GetItem<IDataSource>(m_Vault.Url));
                scope.Complete();
                return folder.Url;
            }
        }

        /// <summary>
        /// Creates a method with the given name through the context, with replacing on. A non-null
        /// title is written afterwards in a second transaction, once the method already exists.
        /// </summary>
        private Uri CreateMethod(Uri folderUrl, string name, string title)
        {
            using (m_Vault.OpenCache())
            {
                // The third argument is true here, letting an existing method of the same name be
                // replaced; the refusal test passes false.
                var context = new ProcessingMethodCreationWizardContext(ItemCache.GetItem<IParentItem>(folderUrl), null, true) { SelectedName = name };
                IProcessingMethod method = context.CreateOrReplaceProcessingMethodUsingTransaction();
                if (title != null)
                {
                    using (var scope = new CacheTransactionScope())
                    {
                        method.Title.Value = title;
                        scope.Complete();
                    }
                }
                return method.Url;
            }
        }

        [Fact]
        public void TheContext_CreatesTheProcessingMethodInTheFolder_ReadByAnotherClient()
        {
            Uri folderUrl = CreateFolder();

            // The name is given with surrounding spaces and is stored trimmed, as the read-back
            // asserts.
            Uri methodUrl = CreateMethod(folderUrl, " Caffeine ", null);

            using (m_Vault.OpenCache())
            {
                var method = ItemCache.GetItem<IProcessingMethod>(methodUrl);
                Assert.Equal("Caffeine", method.Name);
                Assert.Equal(folderUrl, method.Parent.Url);
            }
        }

        [Fact]
        public void AMethodOfTheSameName_IsReplaced()
        {
            Uri folderUrl = CreateFolder();
            CreateMethod(folderUrl, "Caffeine", "first");

            // The second creation, with no title, replaces the first: one method remains, and its
            // title is empty rather than "first".
            CreateMethod(folderUrl, "Caffeine", null);

            using (m_Vault.OpenCache())
            {
                var methods = ItemCache.GetItem<IParentItem>(folderUrl).Children.OfType<IProcessingMethod>().ToList();
                Assert.Equal("Caffeine", methods.Single().Name);
                Assert.Equal(string.Empty, methods.Single().Title.Value);
            }
        }

        [Fact]
        public void WithoutReplacing_ANameTakenOrInvalid_IsRefused()
        {
            Uri folderUrl = CreateFolder();
            CreateMethod(folderUrl, "Caffeine", null);

            using (m_Vault.OpenCache())
            {
                var folder = ItemCache.GetItem<IParentItem>(folderUrl);
                // With replacing off, "caffeine" collides with "Caffeine", so the name check
                // ignores case; creating then throws instead of replacing.
                var context = new ProcessingMethodCreationWizardContext(folder, null, false) { SelectedName = "caffeine" };
                Assert.Contains("exists already", context.ValidateName());
                Assert.Throws<InvalidOperationException>(() => context.CreateOrReplaceProcessingMethodUsingTransaction());
                context.SelectedName = "a/b";
                Assert.Contains("not a valid name", context.ValidateName());
                context.SelectedName = "Theobromine";
                // A null validation message means the name is accepted.
                Assert.Null(context.ValidateName());
            }
        }
    }
}
