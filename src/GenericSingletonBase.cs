/*
 * Generic base that gives each derived class T one shared instance. The instance is created by a
 * static constructor through reflection and read through the TheOnlyInstance property.
 */
#region Using directives.

using System;

#endregion

namespace VSHostingProcess_Demo
{
   public abstract class GenericSingletonBase<T> where T : GenericSingletonBase<T>
   {
      #region Private fields.

      private const bool PRIVATE_CTOR_OK = true;

      #endregion  // Private fields.

      #region Protected fields.

      protected static T s_genTheOnlyInstance;

      #endregion  // Protected fields.

      #region Constructors and destructors.

      protected GenericSingletonBase ()
      {
      }  // default (no argument) ctor

      static GenericSingletonBase ()
      {
         // Runs once per closed type, before TheOnlyInstance is first read. The true argument lets
         // Activator call T's non-public parameterless constructor. If T has no such constructor,
         // the type initializer throws.
         s_genTheOnlyInstance = (T)Activator.CreateInstance (typeof (T), PRIVATE_CTOR_OK);
      }  // static constructor

      #endregion  // Constructors and destructors.

      #region Public methods.

      #region Properties

      public static T TheOnlyInstance
      {
         get
         {
            return s_genTheOnlyInstance;
         }
      }  // property TheOnlyInstance

      #endregion  // Properties

      #endregion  // Public methods.
   }  // class GenericSingletonBase<T>
}  // namespace VSHostingProcess_Demo
