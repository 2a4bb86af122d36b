using WpfApp5;
using Xunit;

namespace WpfApp5.Tests
{
    /// <summary>
    /// The settings window saves its check boxes with to_st and reads them back with to_bool.
    /// </summary>
    public class bool_to_text_test
    {
        [Fact]
        public void check_box_round_trips_through_the_saved_text()
        {
            Assert.Equal("1", bool_to_text.to_st(true));
            Assert.Equal("0", bool_to_text.to_st(false));
            Assert.True(bool_to_text.to_bool(bool_to_text.to_st(true)));
            Assert.False(bool_to_text.to_bool(bool_to_text.to_st(false)));
        }

        [Fact]
        public void text_other_than_1_reads_as_off()
        {
            Assert.False(bool_to_text.to_bool("true"));
        }
    }
}
