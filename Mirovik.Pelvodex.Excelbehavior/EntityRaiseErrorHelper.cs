/*
 * Lets IRaiseDataError entities replace or clear a property's errors in their ErrorHelper and then
 * notify through RaiseDataError.
 */
namespace Mirovik.Pelvodex.Excelbehavior
{
    public static class EntityRaiseErrorHelper
    {
        public static void AddError(this IRaiseDataError entity, string propertyName, string error)
        {
            //先清除之前的错误记录
            entity.ErrorHelper.ClearError(propertyName);

            // A null or empty error only clears the property, and RaiseDataError still runs so
            // listeners refresh.
            if (!string.IsNullOrEmpty(error))
            {
                entity.ErrorHelper.AddError(propertyName, error);
            }

            entity.RaiseDataError(propertyName);
        }

        public static void ClearError(this IRaiseDataError entity, string propertyName)
        {
            entity.ErrorHelper.ClearError(propertyName);
            entity.RaiseDataError(propertyName);
        }
    }
}
