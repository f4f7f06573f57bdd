using System.Linq;

namespace telverio
{
    /// <summary>
    /// Thumbnail sizes and spacing. Every width equals its height, so thumbnails are square. Change
    /// each pair together to keep that true.
    /// </summary>
    class LayoutConstants
    {
        /// <summary>
        /// Balade Thumbnail in grid
        /// </summary>
        public const int IMAGE_BALADE_THUMBNAIL_IN_LIST_WIDTH = 75;
        public const int IMAGE_BALADE_THUMBNAIL_IN_LIST_HEIGHT = 75;

        /// <summary>
        ///  Balade Thumbnail in Fiche
        /// </summary>
        public const int IMAGE_BALADE_THUMBNAIL_IN_FICHE_WIDTH = 150;
        public const int IMAGE_BALADE_THUMBNAIL_IN_FICHE_HEIGHT = 150;

        /// <summary>
        ///  POI Thumbnail in grid
        /// </summary>
        public const int IMAGE_POI_THUMBNAIL_IN_LIST_WIDTH = 75;
        public const int IMAGE_POI_THUMBNAIL_IN_LIST_HEIGHT = 75;

        /// <summary>
        ///  Sponsor Thumbnail in grid
        /// </summary>
        public const int IMAGE_SPONSOR_THUMBNAIL_IN_LIST_WIDTH = 75;
        public const int IMAGE_SPONSOR_THUMBNAIL_IN_LIST_HEIGHT = 75;

        /// <summary>
        ///  Spacer between elements
        /// </summary>
        public const int SPACE_BETWEEN_ELEMENTS_IN_GALLERY = 30;


        /// <summary>
        /// Pack Thumbnail in grid
        /// </summary>
        public const int IMAGE_PACK_THUMBNAIL_IN_GRID_WIDTH = 200;
        /// <summary>
        /// Pack grid thumbnails, at 200, are larger than the 75 used for list thumbnails and logos.
        /// </summary>
        public const int IMAGE_PACK_THUMBNAIL_IN_GRID_HEIGHT = 200;

        /// <summary>
        /// Pack Thumbnail Logo
        /// </summary>
        public const int IMAGE_PACK_THUMBNAIL_LOGO_WIDTH = 75;
        public const int IMAGE_PACK_THUMBNAIL_LOGO_HEIGHT = 75;

        /// <summary>
        ///  Image from Carrousels
        /// </summary>
        public const int IMAGE_THUMBNAIL_IN_CARROUSEL_WIDTH = 500;
        /// <summary>
        /// Carousel images are 500 across. Two images plus one 30 gap span 1030.
        /// </summary>
        public const int IMAGE_THUMBNAIL_IN_CARROUSEL_HEIGHT = 500;

        /// <summary>
        /// Images thumbnail Logo Carrousels
        /// </summary>
        public const int IMAGE_THUMBNAIL_LOGO_IN_CARROUSEL_WIDTH = 100;
        public const int IMAGE_THUMBNAIL_LOGO_IN_CARROUSEL_HEIGHT = 100;

        /// <summary>
        /// Sponsor Thumbnail in Fiche
        /// </summary>
        public const int IMAGE_SPONSOR_THUMBNAIL_IN_FICHE_WIDTH = 75;
        public const int IMAGE_SPONSOR_THUMBNAIL_IN_FICHE_HEIGHT = 75;

        /// <summary>
        /// Spacer between elements in carrousels
        /// </summary>
        public const int SPACE_BETWEEN_ELEMENTS_IN_CARROUSEL = 30;
    }
}
