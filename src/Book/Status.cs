namespace Book
{
    /// <summary>
    /// Declaration order differs from value order. Archive (10) is listed before Editing (5), and
    /// Deleted is 255.
    /// </summary>
    public enum Status
    {
        Null = 0,
        Open = 1,//public for all users
        Closed = 2,//داخل سبد یا کیف کاربر
        Archive = 10,//به صورت هدیه، روی دسک تاپ وب کاربر اضافه شده-یعنی این هم در کیف خریدهایش و هم انتشارات بوده
        Editing = 5,//کتاب که فعلا فایل مورد نظر داخلش ایمپورت نشده
        Pending = 6,//به حالت در انتظار بررسی که ارسال شده
        Published = 7,//به حالت انتشار یافته
        Rejected = 8,//ردشده در حالت که برگردانده شده برای اصلاح
        Deleted = 255,//کتاب که فعلا حذف می شود
    }
}
