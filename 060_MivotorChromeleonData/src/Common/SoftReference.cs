using System;

namespace Mivotor.Chromeleon.Data.Common
{
    /// <summary>
    /// Represents an object that can decide whether it retains the referenced
    /// object.  If the object is weak, then it doesn't keep the pointer alive,
    /// and the code has to deal with an object that might be unreferenced
    /// at any time.  If the object is strong, the referenced object will 
    /// always exist.
    /// </summary>
    /// <typeparam name="T">The type of the referenced object.</typeparam>
    public class SoftReference<T> where T : class
    {
        /// <summary>
        /// Holds either the target itself, when strong, or a WeakReference&lt;T&gt; wrapping it,
        /// when weak. The type of this field is the only record of the current strength.
        /// </summary>
        private Object m_Target;

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="T:Mivotor.Chromeleon.Data.Common.SoftReference&lt;T&gt;"/>
        /// as a strong reference.
        /// </summary>
        /// <param name="target">
        /// The initial object referenced by the soft reference.
        /// </param>
        public SoftReference(T target) : this(target, ReferenceStrength.Strong) {}

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="T:Mivotor.Chromeleon.Data.Common.SoftReference&lt;T&gt;"/>
        /// with the given reference strength.
        /// </summary>
        /// <param name="target">
        /// The initial object referenced by the soft reference.
        /// </param>
        /// <param name="strength">
        /// The strength that the reference should have.
        /// </param>
        public SoftReference(T target, ReferenceStrength strength)
        {
            // Any strength other than Weak or Strong leaves the target null.
            switch (strength)
            {
                case ReferenceStrength.Weak:
                {
                    m_Target = new WeakReference<T>(target);
                    break;
                }
                case ReferenceStrength.Strong:
                {
                    m_Target = target;
                    break;
                }
            }
        }

        /// <summary>
        /// Gets or sets the referenced object.  The getter will always return whatever
        /// object is set, but you might not be able to rely on it.
        /// </summary>
        public T Target
        {
            get
            {
                if (m_Target is WeakReference<T>)
                {
                    WeakReference<T> reference = (WeakReference<T>)m_Target;
                    
                    // The catch turns a failed read of the weak target into null, so callers only
                    // have to handle null.
                    if (reference.IsAlive)
                    {
                        try
                        {
                            return reference.Target;
                        }
                        catch (InvalidOperationException)
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return (T)m_Target;
                }
            }
            set
            {
                // In weak mode the new value is also held weakly, so setting Target does not keep
                // it alive.
                if (m_Target is WeakReference<T>)
                {
                    WeakReference<T> reference = (WeakReference<T>)m_Target;
                    
                    reference.Target = value;
                }
                else
                {
                    m_Target = value;
                }
            }
        }

        /// <summary>
        /// Indicates whether the field references a live target.  If the reference
        /// is strong, the reference is always considered alive.
        /// </summary>
        /// <value><c>true</c> if this object is alive; otherwise, <c>false</c>.</value>
        public bool IsAlive
        {
            get
            {
                if (m_Target is WeakReference<T>)
                {
                    WeakReference<T> reference = (WeakReference<T>)m_Target;

                    return reference.IsAlive;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Gets or sets the reference strength.  Strength dictates whether or not the
        /// referenced object can be collected without direct action by the code.
        /// </summary>
        public ReferenceStrength Strength
        {
            get
            {
                // This tests against the non-generic WeakReference, while weak mode stores
                // WeakReference<T>. The two checks must refer to the same type for strength to be
                // reported consistently.
                if (m_Target is WeakReference)
                {
                    return ReferenceStrength.Weak;
                }
                else
                {
                    return ReferenceStrength.Strong;
                }
            }
            set
            {
                // Switching to strong keeps the target only if it is still alive at that moment.
                // An object already collected becomes null.
                if ((m_Target is WeakReference) && (value == ReferenceStrength.Strong))
                {
                    T currentTarget;
                    WeakReference<T> currentReference = (WeakReference<T>)m_Target;
                    
                    if (currentReference.IsAlive)
                    {
                        try
                        {
                            currentTarget = currentReference.Target;
                        }
                        catch (InvalidOperationException)
                        {
                            currentTarget = null;
                        }
                    }
                    else
                    {
                        currentTarget = null;
                    }
                    
                    m_Target = currentTarget;
                }
                else if ((!(m_Target is WeakReference)) && (value == ReferenceStrength.Weak))
                {
                    T currentTarget = (T)m_Target;
                    
                    m_Target = new WeakReference<T>(currentTarget);
                }
            }
        }

        /// <summary>
        /// Sets the field to use a strong reference and sets its target.  This works regardless
        /// of the field's current strength.
        /// </summary>
        /// <param name="target">
        /// The new target for the reference.
        /// </param>
        public void SetStrongReferenceTo(T target)
        {
            // Replaces any weak wrapper directly, so the strength becomes Strong whatever it was
            // before.
            m_Target = target;
        }
    }
}
