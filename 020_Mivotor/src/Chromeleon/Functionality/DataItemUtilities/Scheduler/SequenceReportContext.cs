/*
 * Builds report context objects by finding a concrete type for an interface and creating it
 * through reflection with the caller's arguments. Each factory method packs its arguments into an
 * object array and passes it, with the interface type, to one of the two private creators. The
 * length and runtime types of that array decide which constructor Activator.CreateInstance picks.
 * Both creators return null when no concrete type is found, when construction throws, or when the
 * instance implements INotSupported, so callers must handle a null result.
 */
using System;
using Mivotor.Chromeleon.Common.Scheduler;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Functionality.DataItemUtilities.Scheduler
{
    /// <summary>
    /// Creates instances of <see cref="ISequenceReportContext"/>.
    /// </summary>
    public class SequenceReportContext
    {
        internal static ICommonReportContext NewCommon()
        {
            // An empty array makes Activator.CreateInstance use the concrete type's parameterless
            // constructor.
            var objects = new object[0];
            return CreateCommonReportContext(typeof(ICommonReportContext), objects);
        }

        /// <summary>
        /// Instance of <see cref="ISequenceReportContext"/>.
        /// </summary>
        /// <param name="offerSequenceCategory">offer Sequence Category</param>
        /// <returns><see cref="ISequenceReportContext"/>.</returns>
       public static ISequenceReportContext New(bool offerSequenceCategory)
       {
           // The boxed bool requires a concrete constructor taking one bool; if there is none,
           // CreateInstance throws and the caller gets null.
           var objects = new object[] { offerSequenceCategory };
           return CreateSequenceReportContext(typeof(ISequenceReportContext), objects);
       }

       /// <summary>
       /// Instance of <see cref="ISequenceReportContext"/>.
       /// </summary>
       /// <param name="sequence"><see cref="ISequence"/> instance.</param>
       /// <returns><see cref="ISequenceReportContext"/>.</returns>
       public static ISequenceReportContext New(ISequence sequence)
       {
           // A null sequence still yields a one-element array, but CreateInstance then cannot use
           // the null's type to pick a constructor.
           var objects = new object[] { sequence };
           return CreateSequenceReportContext(typeof(ISequenceReportContext), objects);
       }

       /// <summary>
       /// Instance of <see cref="ISequenceReportContext"/>.
       /// </summary>
       /// <returns><see cref="ISequenceReportContext"/>.</returns>
       public static ISequenceReportContext New()
       {
           var objects = new object[0];
           return CreateSequenceReportContext(typeof(ISequenceReportContext), objects);
       }

        private static ICommonReportContext CreateCommonReportContext(Type interfaceType, object[] objects)
        {
            ICommonReportContext reportContext = null;
            try
            {
                var concreteTypeSearch = new ConcreteTypeSearch();
                // A null type means no implementation was found, and the method returns null
                // without trying to create anything.
                Type type = concreteTypeSearch.SearchConcretType(interfaceType);

                if (type != null)
                {
                    reportContext = Activator.CreateInstance(type, objects) as ICommonReportContext;
                    // An implementation marked INotSupported is treated the same as a missing one.
                    if (reportContext is INotSupported)
                        reportContext = null;
                }
            }
            catch (Exception)
            {
                // A missing constructor, or an exception thrown inside the constructor, is turned
                // into a null result here instead of being passed on.
                reportContext = null;
            }

            return reportContext;
        }

        private static ISequenceReportContext CreateSequenceReportContext(Type interfaceType, object[] objects)
        {
            ISequenceReportContext reportContext = null;
            try
            {
                var concreteTypeSearch = new ConcreteTypeSearch();
                Type type = concreteTypeSearch.SearchConcretType(interfaceType);

                if (type != null)
                {
                    reportContext = Activator.CreateInstance(type, objects) as ISequenceReportContext;
                    if (reportContext is INotSupported)
                        reportContext = null;
                }
            }
            catch (Exception)
            {
                reportContext = null;
            }

            return reportContext;
        }

    }
}
