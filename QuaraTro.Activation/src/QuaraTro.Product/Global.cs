using System;
using QuaraTro.Activation;

namespace QuaraTro.Product
{
    /// <summary>
    /// Holds the product the program runs as.
    /// </summary>
    public static class Global
    {
        private static IProduct sProduct;

        public static void Set(IProduct product)
        {
            sProduct = product;
        }

        public static IProduct Get()
        {
            return sProduct;
        }

        /// <summary>
        /// Gives the product with the given id: the one that was set, as the same instance.
        /// </summary>
        /// <exception cref="ArgumentException">No such product.</exception>
        public static IProduct GetById(int id)
        {
            if (sProduct == null || sProduct.Id != id)
            {
                throw new ArgumentException(Strings.ErrorRegistrationKeyWrongProduct);
            }

            return sProduct;
        }
    }
}
